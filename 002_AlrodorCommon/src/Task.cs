/*
 * Holds one finding of a rule check against an item: the cloud, item, rule and task ids, the rule
 * and severity codes, the column name and the issue text. Severity is the only property that
 * reports changes, through SeverityChanged. ItemValue, RuleValue and SeverityValue are read-only
 * forms of the stored fields for display or sorting.
 */
using Alrodor.Common.Interfaces;

namespace Alrodor.Common
{
    /// <summary>
    /// Handler for task events; it receives the task whose state changed.
    /// </summary>
    public delegate void TaskEventHandler(Task task);
    public class Task
    {
        /// <summary>
        /// Raised by the Severity setter after the new value is stored, so handlers already read
        /// the updated severity.
        /// </summary>
        public event TaskEventHandler SeverityChanged;
        private int _cloudId;
        private int _itemId;
        private int _ruleId;
        private string _ruleCode;
        private short _taskId;
        private RuleTypeCode _ruleType;
        private SeverityTypeCode _severityType;
        private string _columnName; 
        private string _issue;
        private string _instructions;

        /// <summary>
        /// Calls the SeverityChanged handlers with this task; the null check skips the call when no
        /// handler is attached.
        /// </summary>
        private void OnSeverityChanged()
        {
            if (SeverityChanged != null)
            {
                SeverityChanged(this);
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public Task(int cloudId, int itemId, int ruleId, string ruleCode, short taskId, RuleTypeCode ruleType, SeverityTypeCode severityTypeCode, string columnName, string issue)
        {
            _cloudId = cloudId;
            _itemId = itemId;
            _ruleId = ruleId;
            _ruleCode = ruleCode;
            _taskId = taskId;
            _ruleType = ruleType;
            _severityType = severityTypeCode;
            _columnName = columnName;
            _issue = issue;
            // No instructions are given here, so the field starts empty and Instructions returns
            // the issue text until it is set.
            _instructions = string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Task(int cloudId, int itemId, int ruleId, string ruleCode, short taskId, RuleTypeCode ruleType, SeverityTypeCode severityTypeCode, string columnName, string issue, string instructions)
        {
            _cloudId = cloudId;
            _itemId = itemId;
            _ruleId = ruleId;
            _ruleCode = ruleCode;
            _taskId = taskId;
            _ruleType = ruleType;
            _severityType = severityTypeCode;
            _columnName = columnName;
            _issue = issue;
            _instructions = instructions;
        }
        public int CloudId
        {
            get
            {
                return _cloudId;
            }
            set
            {
                _cloudId = value;
            }
        }
        public int ItemId
        {
            get
            {
                return _itemId;
            }
            set
            {
                _itemId = value;
            }
        }
        public int RuleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                _ruleId = value;
            }
        }
        public string RuleCode
        {
            get
            {
                return _ruleCode;
            }
            set
            {
                _ruleCode = value;
            }
        }
        public short TaskId
        {
            get
            {
                return _taskId;
            }
            set
            {
                _taskId = value;
            }
        }
        public RuleTypeCode RuleType
        {
            get
            {
                return _ruleType;
            }
            set
            {
                _ruleType = value;
            }
        }
        public SeverityTypeCode Severity
        {
            get
            {
                return _severityType;
            }
            set
            {
                // Only a different value is stored and announced; assigning the current severity
                // again raises no event.
                if (_severityType != value)
                {
                    _severityType = value;
                    this.OnSeverityChanged(); // raise the event
                }
            }
        }
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }

        /// <summary>
        /// There is no getter, so the issue text is read back only through Instructions when no
        /// instructions are set.
        /// </summary>
        public string Issue
        {
            set
            {
                _issue = value;
            }
        }

        public string Instructions
        {
            // A null or empty instruction text falls back to the issue; for example, issue
            // "Missing value" with instructions "" returns "Missing value".
            get { return string.IsNullOrEmpty(_instructions) ? _issue : _instructions ; }
            set
            {
                _instructions = value;
            }
        }
        public string ItemValue 
        {
            get
            {
                // Item ids of zero or below are shown as "New Entry"; id 42 is shown as "42".
                return _itemId > 0 ? _itemId.ToString() : "New Entry"; 
            } 
        }
        public int RuleValue
        {
            get
            {
                // Underlying integer value of the rule type code.
                return (int)_ruleType;
            }
        }
        public int SeverityValue
        {
            get
            {
                // Underlying integer value of the severity code.
                return (int)_severityType;
            }
        }
        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            // With cloud 3, item 7 and column "Name", this gives "[3|7]Name:  " followed by the
            // severity code's name, with two spaces after the colon.
            return string.Format("[{0}|{1}]{2}:  {3}", _cloudId.ToString(), _itemId.ToString(), _columnName.ToString(), _severityType);
        }
    }
}
