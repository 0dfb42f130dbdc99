/*
 * Runs as a Windows service that, for each notification setting loaded through CommonHelper,
 * fetches local draft counts from a remote HTTP API and emails an HTML summary on a
 * frequency-based schedule. Each setting gets its own timer, and its ID is the setting's position
 * in the loaded list; that ID indexes the parallel arrays for timers, next run times, scheduled
 * flags and frequencies. A separate frequency timer reloads the settings at the configured
 * "Interval" and reschedules any active setting whose frequency changed. The constructor must
 * build the arrays and timers before OnStart enables them. On each due run the service builds a
 * request, posts it, emails the result, stores the run time in the tenant database and computes
 * the next run. Handlers log and swallow their exceptions, and their timers are turned back on in
 * finally blocks.
 */
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using ZalsaRen.PM.DJango.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceProcess;
using System.Text;
using System.Timers;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    public class AlrodorGoNotificationService : ServiceBase
    {
        /// <summary>
        /// One timer per setting, indexed by thread ID; null when no settings existed at
        /// construction.
        /// </summary>
        Timer[] _timerArr;
        /// <summary>
        /// Polls for changed settings. InitializeVariables replaces this instance, so its Elapsed
        /// handler is attached afterwards in InitializeService().
        /// </summary>
        Timer _freqTimer = new Timer();
        /// <summary>
        /// Keyed by each setting's position in the list returned by CommonHelper, not by any
        /// database key.
        /// </summary>
        Dictionary<int, DraftNotificationSettings> _settings = new Dictionary<int, DraftNotificationSettings>();
        List<ApplicationKeyDetails> _appKeyDetails;
        /// <summary>
        /// True when the matching timer's interval points at a real run time; false when it is only
        /// a fallback poll that reschedules without sending.
        /// </summary>
        bool[] _isSendNotificationScheduled;
        DateTime[] _nextRunTime;
        /// <summary>
        /// Allocated once, on the first successful load, and sized to that first count; later loads
        /// reuse it.
        /// </summary>
        FrequencyParams[] _frequency;
        OnPremiseLog log;
        private IContainer components;


        #region Services Initialization

        /// <summary>
        /// Order matters here: settings must be loaded before the arrays are sized from their
        /// count, and the per-setting schedules are computed with onStart set to true so the
        /// settings are not reloaded. Timers stay disabled until OnStart.
        /// </summary>
        public AlrodorGoNotificationService()
        {
            InitializeLog();
            InitializeComponent();
            RegistryHelper rh = new RegistryHelper();
            _appKeyDetails = rh.GetAllAlrodorSecureKey();

            GetLatestFreqAndLastRunTime();

            if (_settings.Any())
            {
                log = new OnPremiseLog(_settings);
                InitializeVariables(_settings.Count);

                foreach (var threadID in _settings.Select(item => item.Key))
                {
                    InitializeService(threadID);
                    InitializeSchedule(threadID, true);
                }
            }
            else
            {
                log = new OnPremiseLog();
            }

            InitializeService();
        }

        /// <summary>
        /// Reads log4net.config from the folder of the running assembly, so logging can be
        /// configured wherever the service is installed.
        /// </summary>
        private void InitializeLog()
        {
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "log4net.config")));
        }

        /// <summary>
        /// Thread IDs run from 0 to size-1 because GetLatestFreqAndLastRunTime numbers settings by
        /// position.
        /// </summary>
        private void InitializeVariables(int size)
        {
            _timerArr = new Timer[size];
            _freqTimer = new Timer();
            _isSendNotificationScheduled = new bool[size];
            _nextRunTime = new DateTime[size];
        }

        private void InitializeService(int threadID)
        {
            try
            {
                _timerArr[threadID] = new Timer();
                ((ISupportInitialize)(_timerArr[threadID])).BeginInit();
                _timerArr[threadID].Enabled = false;
                _timerArr[threadID].Interval = 5000;
                // The lambda captures threadID and passes it in place of the sender, so OnTimer
                // recovers which setting fired by converting the source back to an int. The 5000
                // ms interval above is replaced by InitializeTimer before the timer is enabled.
                _timerArr[threadID].Elapsed += new System.Timers.ElapsedEventHandler((sender, e) => OnTimer(threadID, e));
                ((ISupportInitialize)(_timerArr[threadID])).EndInit();

                log.Info("Initialized Timer", threadID);
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException, threadID);
            }

        }

        /// <summary>
        /// Wires the single frequency timer. It starts disabled, and EnableAllTimers sets its real
        /// interval.
        /// </summary>
        private void InitializeService()
        {
            try
            {
                ((ISupportInitialize)(_freqTimer)).BeginInit();
                _freqTimer.Enabled = false;
                _freqTimer.Interval = 5000;
                _freqTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnFreqTimer);
                ((ISupportInitialize)(_freqTimer)).EndInit();

                log.Info("Initialized Freq Timer");
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException);
            }

        }

        /// <summary>
        /// Pauses the frequency timer during the reload so the two timers don't reload settings at
        /// the same time, and turns it back on in finally only if it had been on. With onStart
        /// false it also reloads the settings and refreshes which timers are enabled. Inactive
        /// settings keep their previous next run time.
        /// </summary>
        private void InitializeSchedule(int threadID, bool onStart = false)
        {
            bool isFreqTimerEnable = false;

            if (_freqTimer.Enabled)
            {
                isFreqTimerEnable = true;
                _freqTimer.Enabled = false;
            }

            try
            {
                if (!onStart)
                {
                    GetLatestFreqAndLastRunTime();
                    SyncTimers();
                }

                var setting = _settings[threadID];

                if (setting != null && setting.IsActive)
                {
                    _nextRunTime[threadID] = NextRunTimeCalc.CalculateNextRunTime(setting.Frequency, setting.LastRunTime);
                    SyncNextRunTime(threadID, setting.Frequency);
                    log.Info("Next Run Time: " + _nextRunTime[threadID], threadID);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException, threadID);

                //LogEvent
                EventLog.WriteEntry("JURISGONotificationService", ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                if (isFreqTimerEnable)
                {
                    _freqTimer.Enabled = true;
                }
            }
        }

        private void InitializeTimer(int threadID)
        {
            // MaxValue and MinValue mark a run time that was never set or can't be scheduled. Such
            // settings fall back to the default poll interval.
            if (_nextRunTime[threadID] != DateTime.MaxValue && _nextRunTime[threadID] != DateTime.MinValue && _settings[threadID].IsActive)
            {
                // Milliseconds until the next run; for example, a run 90 seconds away gives an
                // Interval of 90000.
                _timerArr[threadID].Interval = _nextRunTime[threadID].Subtract(DateTime.Now).TotalSeconds * 1000;
                _isSendNotificationScheduled[threadID] = true;

                log.Info("Timer Interval Updated: " + _timerArr[threadID].Interval, threadID);
            }
            else
            {
                // The "Interval" app setting is in seconds, so 300 becomes 300000 ms. The timer
                // then only wakes to recompute the schedule, without sending.
                double interval = Convert.ToDouble(Utility.GetAppSetting("Interval"));
                _timerArr[threadID].Interval = interval * 1000;
                _isSendNotificationScheduled[threadID] = false;

                log.Info("Default Interval Updated: " + _timerArr[threadID].Interval, threadID);
            }
        }

        private void InitializeFreqTimer()
        {
            double interval = Convert.ToDouble(Utility.GetAppSetting("Interval"));
            _freqTimer.Interval = interval * 1000;
        }

        /// <summary>
        /// Intervals are computed at start rather than in the constructor, so the first wait is
        /// measured from the moment the service starts.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            log.Info("Service Started");

            EnableAllTimers(true);

            log.Info("Enabled All Timers");
        }

        protected override void OnStop()
        {
            EnableAllTimers(false);

            log.Info("Disabled All Timers");
            log.Info("Service Stopped");
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is disabled for the whole handler, so a slow
        /// send or database write can't overlap the next tick for the same setting.
        /// </summary>
        protected void OnTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            var threadID = Convert.ToInt32(source);
            _timerArr[threadID].Enabled = false;

            try
            {
                log.Info("On Timer hit at " + DateTime.Now.ToString(), threadID);

                // The last run time is saved only after a send attempt, and the reschedule below
                // reads it back from the reloaded settings.
                if (_isSendNotificationScheduled[threadID])
                {
                    SendNotification(threadID);
                    SaveLastRunTime(DateTime.Now, threadID);
                }

                // Reloads the settings and recomputes the next run, then turns it into the new
                // interval. The finally block then re-enables the timer whether or not this step
                // succeeded.
                InitializeSchedule(threadID);
                InitializeTimer(threadID);
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException, threadID);

                //LogEvent
                EventLog.WriteEntry("JURISGONotificationService", ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                _timerArr[threadID].Enabled = true;
            }
        }

        /// <summary>
        /// Reschedules only active settings whose frequency text differs from the one loaded on the
        /// previous tick; the others keep their pending intervals.
        /// </summary>
        protected void OnFreqTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            _freqTimer.Enabled = false;

            try
            {
                // Copied first because the reload writes new FrequencyParams into the same
                // _frequency array.
                var oldFreq = new List<FrequencyParams>(_frequency.ToArray());
                GetLatestFreqAndLastRunTime();
                SyncTimers();

                foreach (var threadID in _settings.Select(a => a.Key))
                {
                    var item = _settings[threadID];

                    // Compares the raw setting string with the previous FrequencyParams' ToString,
                    // so it relies on blank frequencies having been normalized by
                    // GetLatestFreqAndLastRunTime.
                    if (item.Frequency != (oldFreq[threadID]).ToString() && item.IsActive)
                    {
                        _nextRunTime[threadID] = NextRunTimeCalc.CalculateNextRunTime(_settings[threadID].Frequency, _settings[threadID].LastRunTime);
                        SyncNextRunTime(threadID, _settings[threadID].Frequency);
                        InitializeTimer(threadID);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException);

                EventLog.WriteEntry("JURISGONotificationService", ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                _freqTimer.Enabled = true;
            }
        }

        /// <summary>
        /// The database name comes from the setting; the server is looked up in the registry key
        /// details by that name. SingleOrDefault yields null when nothing matches and throws when
        /// more than one does.
        /// </summary>
        private void GetServerName(int threadID, out string serverName, out string dbName)
        {
            var _dbName = dbName = _settings[threadID].AlrodorDBName;

            serverName = _appKeyDetails.Where(a => a.DatabaseName == _dbName).Select(a => a.ServerName).SingleOrDefault();
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// A null or empty result leaves the current settings and frequencies unchanged.
        /// </summary>
        private void GetLatestFreqAndLastRunTime()
        {
            var dbSettings = CommonHelper.GetAllNotificationSettings();
            if (dbSettings != null && dbSettings.Any())
            {
                int i = 0;

                // Sized only once, so a later load with more settings than the first writes past
                // the array's end.
                if (_frequency == null) _frequency = new FrequencyParams[dbSettings.Count()];

                foreach (var setting in dbSettings)
                {
                    // The ID is the position in the returned sequence. Existing keys are
                    // overwritten in order, and keys beyond a shorter new list stay in the
                    // dictionary.
                    var threadID = i;

                    if (_settings.ContainsKey(threadID))
                    {
                        _settings[threadID] = setting;
                    }
                    else
                    {
                        _settings.Add(threadID, setting);
                    }

                    _frequency[threadID] = new FrequencyParams(setting.Frequency);

                    // A blank frequency is replaced with the text of its parsed FrequencyParams,
                    // so later comparisons in OnFreqTimer see the same format.
                    if (String.IsNullOrWhiteSpace(_settings[threadID].Frequency))
                    {
                        _settings[threadID].Frequency = _frequency[threadID].ToString();
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Upserts a single SysParams row in the setting's own database. Failures are logged and
        /// not rethrown, so OnTimer still reschedules.
        /// </summary>
        private void SaveLastRunTime(DateTime dateTime, int threadID)
        {
            try
            {
                string servername, dbName;

                GetServerName(threadID, out servername, out dbName);

                using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(servername, dbName)))
                {
                    SysParam record = context.SysParams.Where(data => data.SpName == "LDNLastRunTime").SingleOrDefault();
                    if (record != null)
                    {
                        // Stored as text with millisecond precision and a 24-hour clock, for
                        // example 2020-01-31 14:05:09.123.
                        record.SpTxtValue = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                        context.SaveChanges();

                        log.Info("Updated Last Run Time", threadID);
                    }
                    else
                    {
                        SysParam lastRunTime = new SysParam()
                        {
                            SpName = "LDNLastRunTime",
                            SpTxtValue = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")
                        };

                        context.SysParams.Add(lastRunTime);
                        context.SaveChanges();

                        log.Info("Added Last Run Time", threadID);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException, threadID);

                //LogEvent
                EventLog.WriteEntry("JURISGONotificationService", ex.Message, EventLogEntryType.Error);
            }

        }

        /// <summary>
        /// When enabling, active settings get fresh intervals first and the frequency timer takes
        /// its interval from "Interval". When disabling, every timer, including the frequency
        /// timer, is switched off.
        /// </summary>
        private void EnableAllTimers(bool enable)
        {
            if (_settings.Any())
            {
                foreach (var setting in _settings)
                {
                    if (setting.Value.IsActive & enable)
                    {
                        InitializeTimer(setting.Key);
                    }

                    // A timer runs only if the service is being enabled, its setting is active and
                    // its next run time isn't MaxValue; inactive settings are stopped here as
                    // well.
                    _timerArr[setting.Key].Enabled = enable && setting.Value.IsActive && (_nextRunTime[setting.Key] != DateTime.MaxValue);
                }
            }

            if (enable)
            {
                InitializeFreqTimer();
            }

            _freqTimer.Enabled = enable;
        }

        /// <summary>
        /// Applies the same enabled rule as EnableAllTimers after a reload, without touching
        /// intervals, so newly inactive settings stop firing.
        /// </summary>
        private void SyncTimers()
        {
            if (_settings.Any())
            {
                foreach (var setting in _settings)
                {
                    _timerArr[setting.Key].Enabled = setting.Value.IsActive && (_nextRunTime[setting.Key] != DateTime.MaxValue);
                }
            }
        }

        /// <summary>
        /// If the computed run time is already past, it is recomputed from now, and the check
        /// repeats until the result is no longer before the current time. A MaxValue result stops
        /// at once, since now is never later than it.
        /// </summary>
        private void SyncNextRunTime(int threadID, string frequency)
        {
            if (DateTime.Now > _nextRunTime[threadID])
            {
                _nextRunTime[threadID] = NextRunTimeCalc.CalculateNextRunTime(frequency, DateTime.Now);
                SyncNextRunTime(threadID, frequency);
            }
        }
        #endregion

        #region LDN Methods

        /// <summary>
        /// The license code must have at least 7 characters: for "ABCD123XYZ" the customer number
        /// is "ABCD" and the sub-account is "123". If no key details match the database, keyDetails
        /// is null, and the exception reaches SendNotification's catch.
        /// </summary>
        private MobilityRequest GenerateRequest(int threadID)
        {
            var timeStamp = Utility.GetTimestamp();
            TokenHelper tokenHelper = new TokenHelper();
            List<string> paramList = new List<String>();

            var _dbName = _settings[threadID].AlrodorDBName;
            var keyDetails = _appKeyDetails.Where(a => a.DatabaseName == _dbName).SingleOrDefault();
            var subAccountID = keyDetails.LicenseCode.Substring(4, 3);
            var customerNo = keyDetails.LicenseCode.Substring(0, 4);
            var firmName = keyDetails.CustomerName;

            paramList.Add(customerNo);
            paramList.Add(firmName);
            paramList.Add(timeStamp);

            // The token hashes the customer number, firm name and timestamp in that order; the
            // same timestamp is also sent as a header, presumably so the token can be checked.
            string token = tokenHelper.GenerateToken(paramList, "YOUR-TOKEN-KEY", TokenHelper.EncryptionAlgorithm.SHA256);

            MobilityHeader header = new MobilityHeader()
            {
                Token = token,
                Timestamp = timeStamp
            };

            MobilityBody body = new MobilityBody()
            {
                RegisteredURL = string.Empty,
                Product = "Alrodor",
                FirmName = firmName,
                ExpirationDate = DateTime.Now,
                ServiceActive = true,
                CustomerNo = customerNo,
                Users = new List<MobilityUser>(),
                EntitlementData = string.Empty,
                SubAccountId = subAccountID,
                HasSendToAlrodorPerm = false
            };

            MobilityRequest request = new MobilityRequest()
            {
                Header = header,
                Body = body
            };

            log.Info("Generated Request: " + JsonConvert.SerializeObject(request.Body, Formatting.Indented), threadID);

            return request;
        }

        /// <summary>
        /// Blocks on the async HTTP calls with .Result. Any failure returns a fresh, empty
        /// MobilityLDN rather than null, so callers see null DraftNotifications and send nothing.
        /// </summary>
        public MobilityLDN GetLDN(MobilityRequest request)
        {
            MobilityLDN result = new MobilityLDN();
            try
            {
                // The relative URI from AlrodorGoLocalDraftURI is resolved against this base address
                // by standard Uri rules.
                string baseAddress = Utility.GetAppSetting("Environment") == "Dev" ? "https://mobility-service.example/V2/registerservice/" : Utility.GetAppSetting("AlrodorGoAPIURL");

                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(baseAddress);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Token", request.Header.Token);
                    client.DefaultRequestHeaders.Add("Timestamp", request.Header.Timestamp);

                    string serializedJson = JsonConvert.SerializeObject(request.Body);
                    ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(serializedJson));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    // The relative path comes from the "AlrodorGoLocalDraftURI" setting. Only
                    // status 200 counts as success; any other code, including other 2xx codes,
                    // goes to the error branch.
                    HttpResponseMessage response = client.PostAsync(Utility.GetAppSetting("AlrodorGoLocalDraftURI"), content).Result;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        result = JsonConvert.DeserializeObject<MobilityLDN>(response.Content.ReadAsStringAsync().Result);

                        log.Info("Response: " + JsonConvert.SerializeObject(result, Formatting.Indented));
                    }
                    else
                    {
                        // A non-JSON error body makes deserialization throw, and the catch below
                        // logs it.
                        var error = JsonConvert.DeserializeObject<ErrorResponse>(response.Content.ReadAsStringAsync().Result);
                        log.Error("Error Response: " + JsonConvert.SerializeObject(error, Formatting.Indented));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException);
            }
            return result;
        }

        private MobilityLDN GetLocalDraftNotifications(int threadID)
        {
            MobilityRequest request = GenerateRequest(threadID);
            MobilityLDN Drafts = GetLDN(request);
            return Drafts;
        }

        /// <summary>
        /// Sends one email per run, listing every returned draft user as a table row. An empty or
        /// failed fetch only logs.
        /// </summary>
        private void SendNotification(int threadID)
        {
            try
            {
                MobilityLDN result = GetLocalDraftNotifications(threadID);
                if (result != null && result.DraftNotifications != null && result.DraftNotifications.Any())
                {
                    NotificationHelper notificationHelper = new NotificationHelper();

                    foreach (var item in result.DraftNotifications)
                    {
                        notificationHelper.AddTableRow(item.UserID, item.Name, item.Email, item.Time_DraftCount, item.Expense_DraftCount);
                    }

                    var body = notificationHelper.GetHTML();

                    // The helper's rows are cleared once the HTML has been taken, so the helper
                    // holds no rows after this call.
                    notificationHelper.ClearTableRow();

                    string[] delimiters = { ",", ";", " ", "  ", "   " };
                    List<string> toEmailAddress = new List<string>(result.ToEmailAddress.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));

                    // Sender, SMTP host and port all come from the API response. Port is a
                    // nullable int, and a null value converts to an empty string.
                    EmailService emailService = new EmailService()
                    {
                        Subject = "Users that have Local Draft Entries within AlrodorGo",
                        DisplayName = "Local Draft Notification",
                        DestinationAddresses = toEmailAddress,
                        FromAddress = result.FromEmailAddress,
                        Host = result.SMTPHost,
                        Port = Convert.ToString(result.Port),
                    };

                    log.Info("Email Object: " + JsonConvert.SerializeObject(emailService), threadID);

                    emailService.SendMessage(body);
                }
                else
                {
                    log.Info("No records to send email notifications", threadID);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Details :   " + ex.Message + ex.InnerException, threadID);
            }
        }

        /// <summary>
        /// Disposes the component container created by InitializeComponent, then lets ServiceBase
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent

        /// <summary>
        /// The service name set here is also the source used for the event log entries above. Pause
        /// is not supported, and the service is notified on system shutdown.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "JURISGONotificationService";
            CanPauseAndContinue = false;
            CanShutdown = true;
        }

        #endregion
    }

    #region Model Classes

    /// <summary>
    /// Deserialized from a non-200 response body only so it can be logged.
    /// </summary>
    public class ErrorResponse
    {
        public string Message { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool Status { get; set; }
    }

    /// <summary>
    /// Serialized as the JSON POST body. GenerateRequest sets only some fields, and the rest are
    /// sent with their default values.
    /// </summary>
    public class MobilityBody
    {
        public string RegisteredURL { get; set; }
        public string Product { get; set; }
        public string ProductVersion { get; set; }
        public string FirmName { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool ServiceActive { get; set; }
        public string CustomerNo { get; set; }
        public List<MobilityUser> Users { get; set; }
        public string EntitlementData { get; set; }
        public string SubAccountId { get; set; }
        public bool HasSendToAlrodorPerm { get; set; }
        public string FromEmailAddress { get; set; }
        public string ToEmailAddress { get; set; }
        public string SMTPHost { get; set; }
        public int Port { get; set; }
    }

    /// <summary>
    /// Sent as the Token and Timestamp HTTP headers, not in the body.
    /// </summary>
    public class MobilityHeader
    {
        public string Token { get; set; }
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// The successful response: mail settings from the base class plus the draft rows to report.
    /// </summary>
    public class MobilityLDN : MobilityLDNSettings
    {
        public List<MobilityLocalDrafts> DraftNotifications { get; set; }
    }

    /// <summary>
    /// Supplies the sender, recipients and SMTP host and port that SendNotification uses for the
    /// email.
    /// </summary>
    public class MobilityLDNSettings
    {
        public int SettingID { get; set; }
        public int TenantID { get; set; }
        public string CustomerNo { get; set; }
        public string FromEmailAddress { get; set; }
        public string ToEmailAddress { get; set; }
        public string SMTPHost { get; set; }
        public Nullable<int> Port { get; set; }
    }

    /// <summary>
    /// One table row in the notification: a user and their time and expense draft counts.
    /// </summary>
    public class MobilityLocalDrafts
    {
        public long DraftID { get; set; }
        public int TenantID { get; set; }
        public string UserID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int Time_DraftCount { get; set; }
        public int Expense_DraftCount { get; set; }
    }

    /// <summary>
    /// Built by GenerateRequest; GetLDN sends the header fields as headers and the body as JSON.
    /// </summary>
    public class MobilityRequest
    {
        public MobilityHeader Header { get; set; }
        public MobilityBody Body { get; set; }
    }

    #endregion
}
