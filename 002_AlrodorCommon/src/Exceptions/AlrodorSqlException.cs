/*
 * Collects the SQL error numbers found in a SOAP fault's detail element so that callers can check
 * for specific server errors.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web.Services.Protocols;

namespace Alrodor.Common.Exceptions
{
	public class AlrodorSqlException : AlrodorException
	{
		private int _errorCode;
		private string _exceptionType;
		private List<int> _errorNumbers;

		public AlrodorSqlException(System.Web.Services.Protocols.SoapException exception)
			: base(exception.Message, exception)
		{
			// The leading double slash matches SqlError elements at any depth under the detail
			// node.
			string xpath = "//SqlError";
			XmlNodeList errorNodes = exception.Detail.SelectNodes(xpath);
			_errorNumbers = new List<int>();

			foreach (XmlNode node in errorNodes)
			{
				_errorNumbers.Add(Convert.ToInt32(node.Attributes.GetNamedItem("number").Value));
			}
		}
		
		/// <summary>
		/// This constructor leaves the error list null, so Errors returns null for instances built
		/// this way.
		/// </summary>
		public AlrodorSqlException()
		{

		}

	    public int ErrorCode
	    {
	        get { return _errorCode; }
	    }

	    public List<int> Errors
	    {
	        get { return _errorNumbers; }
	    }
	}
}
