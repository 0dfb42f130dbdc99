using System;

namespace Alrodor.Attributes
{
	/// <summary>
	/// This attribute allows you to attach metadata
	/// to DataSet columns for the table and column
	/// they represent - opening the door for
	/// more generic mapping.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class TableColumnNameAttribute : Attribute
	{
		/// <summary>
		/// The name of the table this column is mapped to.
		/// </summary>
		private string mTable;

		/// <summary>
		/// The name of the column this column is mapped to.
		/// </summary>
		private string mColumn;

		/// <summary>
		/// Sets up a new instance of TableColumnNameAttribute.
		/// </summary>
		/// <param name="tableName">Table name</param>
		/// <param name="columnName">Column name</param>
		public TableColumnNameAttribute(string tableName, string columnName)
		{
			mTable = tableName;
			mColumn = columnName;
		}

		/// <summary>
		/// Gets the name of the table this column is mapped to.
		/// </summary>
		public string TableName
		{
			get { return mTable; }
		}

		/// <summary>
		/// Gets the name of the column this property is mapped to.
		/// </summary>
		public string ColumnName
		{
			get { return mColumn; }
		}

        /// <summary>
        /// Property getter to return the the table and column name "Table.Column"
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0}.{1}", mTable, mColumn); }
        }

	}
}
