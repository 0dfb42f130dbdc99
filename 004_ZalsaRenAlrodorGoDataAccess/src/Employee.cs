/*
 * Property-only class for one employee row. It holds the ID, the name parts, the email, permission
 * strings, budget figures and a binary timestamp, and it is read and written through the Employees
 * set of the context.
 */
using System;

namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class Employee
    {
        public int EmpSysNbr { get; set; }
        public string EmpID { get; set; }
        public string EmpInitials { get; set; }
        public string EmpName { get; set; }
        public string EmpPassword { get; set; }
        /// <summary>
        /// These flags are strings rather than booleans, and the class does not limit their values.
        /// </summary>
        public string EmpValidAsUser { get; set; }
        public string EmpValidAsTkpr { get; set; }
        public string EmpMnuPerm { get; set; }
        public string EmpRptPerm { get; set; }
        /// <summary>
        /// Nullable, unlike the other numeric fields, so a row may hold no online value at all.
        /// </summary>
        public Nullable<int> EmpOnLine { get; set; }
        public string EmpPreferences { get; set; }
        public string EmpPrsTyp { get; set; }
        public string EmpSortSeq { get; set; }
        public string EmpFeeTaxExempt { get; set; }
        public decimal EmpBudHrsDay { get; set; }
        public int EmpBudTargetRate { get; set; }
        public string EmpNetID { get; set; }
        public string EmpFirstName { get; set; }
        public string EmpMiddleName { get; set; }
        public string EmpLastName { get; set; }
        public string EmpEmail { get; set; }
        /// <summary>
        /// Binary row stamp. The class itself never reads or sets it.
        /// </summary>
        public byte[] EmpTimeStamp { get; set; }
    }
}
