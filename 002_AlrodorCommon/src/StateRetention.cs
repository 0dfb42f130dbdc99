using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Alrodor.Common
{
    /// <summary>
    /// Provides means to save and retrieve state of applications.
    /// </summary>
    public sealed class StateRetention
    {
        #region Structures

        /// <summary>
        /// Settings of a form
        /// </summary>
        public struct FormSettings
        {
            #region Fields

            private const int c_defaultFormHeight = 800;
            private const int c_defaultFormWidth = 600;

            private int _top;
            private int _left;
            private int _height;
            private int _width;
            private FormWindowState _windowState;

            #endregion

            #region Constructors

            public FormSettings(Form form)
            {
                if(form == null)
                {
                    throw new ArgumentNullException("form");
                }

                _top = form.Top;
                _left = form.Left;
                _height = form.Height;
                _width = form.Width;
                _windowState = form.WindowState;
            }

            /// <summary>
            /// Constructor to create form setting
            /// </summary>
            public FormSettings(int top, int left, int height, int width, FormWindowState windowState)
            {
                _top = top;
                _left = left;
                _height = height;
                _width = width;
                _windowState = windowState;
            }

            #endregion

            #region Properties

            public int Top
            {
                get { return _top; }
                set { _top = value; }
            }

            public int Left
            {
                get { return _left; }
                set { _left = value; }
            }

            public int Height
            {
                get { return _height; }
                set { _height = value; }
            }

            public int Width
            {
                get { return _width; }
                set { _width = value; }
            }

            public FormWindowState WindowState
            {
                get { return _windowState; }
                set { _windowState = value; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Applys settings to form state. 
            /// </summary>
            /// <param name="form">Form to set the state on</param>
            public void Apply(Form form)
            {
                // A null form is ignored rather than rejected.
                if (form != null)
                {
                    try
                    {
                        form.SuspendLayout();
                        if (IsValid())
                        {
                            // Manual start position is required, otherwise Windows Forms ignores
                            // the stored Top and Left when the form is shown.
                            form.StartPosition = FormStartPosition.Manual;
                            // The window state is set before the bounds so a restored Normal form
                            // takes the stored position and size.
                            form.WindowState = _windowState;
                            form.Top = _top;
                            form.Left = _left;
                            // Non-positive sizes are skipped so a maximized entry saved with zero
                            // size keeps the form's design size.
                            if(_height > 0)
                            {
                                form.Height = _height;
                            }

                            if (_width > 0)
                            {
                                form.Width = _width;
                            }
                        }
                        else
                        {
                            form.StartPosition = FormStartPosition.CenterScreen;
                            form.WindowState = FormWindowState.Normal;
                        }
                    }
                    catch (Exception ex)
                    {
                        Toolbox.LogException(ex, string.Format("Failed to apply form settings to '{0}'", form.Name));
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Normal;
                        // If the form has no size after a failed apply, it gets fixed fallback
                        // dimensions so it does not open invisible.
                        if (form.Height == 0)
                        {
                            form.Height = c_defaultFormHeight;
                        }

                        if (form.Width == 0)
                        {
                            form.Width = c_defaultFormWidth;
                        }
                    }
                    finally
                    {
                        // Runs even when logging or the fallback throws, so the layout is never
                        // left suspended.
                        form.ResumeLayout();
                    }
                }
            }

            public bool IsValid()
            {
                // A maximized window needs no size to be restored, so it counts as valid even with
                // zero width and height.
                bool result = (_width > 0 && _height > 0) || _windowState == FormWindowState.Maximized;
                return result;
            }

            #endregion
        }

        #endregion

        #region Fields

        private const string c_SettingState = "State";
        private const string c_SettingTop = "Top";
        private const string c_SettingLeft = "Left";
        private const string c_SettingHeight = "Height";
        private const string c_SettingWidth = "Width";

        private const string c_settingsPath = "Settings";
        private const string c_settingsExtension = ".config";

        private static Dictionary<string, XmlDocument> _documents = new Dictionary<string, XmlDocument>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        private StateRetention()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Determines if a particular entry has been saved.
        /// </summary>
        /// <param name="application">Name of the application or module of retained state.</param>
        /// <param name="name">Name of the form.</param>
        /// <param name="key">Name of key to save.</param>
        /// <returns>A value indicating whether the key attribute exists for the specified form.</returns>
        public static bool KeyExists(string application, string name, string key)
        {
            bool result = false;
            XmlDocument document = GetDocument(application, name);
            if (document != null)
            {
                // The root is taken as the first child node, so a file that starts with a
                // declaration or comment would read that node instead.
                XmlNode root = document.FirstChild;
                if (root != null)
                {
                    // The key is evaluated as an XPath expression relative to the root, so it must
                    // be a valid element path.
                    result = root.SelectSingleNode(key) != null;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns saved form state.
        /// </summary>
        /// <param name="application">Name of the application or module state is retained for.</param>
        /// <param name="name">Name of the form to retrieve the state for</param>
        /// <returns>Form state</returns>
        public static FormSettings GetFormSettings(string application, string name)
        {
            FormSettings settings = new FormSettings();

            XmlDocument document = GetDocument(application, name);
            if (document != null)
            {
                // Get the root of document
                XmlNode root = document.FirstChild;
                if (root != null)
                {
                    try
                    {
                        // Any missing or non-numeric attribute throws, and the whole result is
                        // reset to zeros rather than kept partly filled.
                        settings.WindowState = (FormWindowState)Convert.ToInt32(root.Attributes[c_SettingState].Value);
                        settings.Left = Convert.ToInt32(root.Attributes[c_SettingLeft].Value);
                        settings.Top = Convert.ToInt32(root.Attributes[c_SettingTop].Value);
                        settings.Width = Convert.ToInt32(root.Attributes[c_SettingWidth].Value);
                        settings.Height = Convert.ToInt32(root.Attributes[c_SettingHeight].Value);
                    }
                    catch (Exception ex)
                    {
                        Toolbox.LogException(ex, string.Format("Failed to retrieve form settings for application.name '{0}.{1}'", application, name));
                        settings = new FormSettings();
                    }
                }
            }

            return settings;
        }

        public static T GetValue<T>(string application, string name, string key)
        {
            T result = Toolbox.CastGeneric<T>(null);

            // The FormSettings branch ignores key and reads the form attributes instead of a child
            // element.
            if (result is FormSettings)
            {
                result = Toolbox.ConvertGeneric<T>(GetFormSettings(application, name));
            }
            else
            {
                result = Toolbox.ConvertGeneric<T>(GetValue(application, name, key));
            }

            return result;
        }

        /// <summary>
        /// Returns previously saved key value.
        /// </summary>
        /// <param name="application">Name of the application or module state is retained for.</param>
        /// <param name="name">Name of the object to retrieve the key value for</param>
        /// <param name="key">Key to retrieve the value for</param>
        /// <returns>Stored value for the specified key</returns>
        private static string GetValue(string application, string name, string key)
        {
            // An absent document, root or key element all yield an empty string rather than null.
            string result = string.Empty;

            XmlDocument document = GetDocument(application, name);
            if (document != null)
            {
                // Get the root of document
                XmlNode root = document.FirstChild;
                if (root != null)
                {
                    XmlNode node = root.SelectSingleNode(key);
                    if (node != null)
                    {
                        result = node.InnerText;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets state of a form.
        /// </summary>
        /// <param name="application">Name of the application or module to retain state for</param>
        /// <param name="name">Name of the form to retain state for</param>
        /// <param name="settings">Form settings to be set for given form</param>
        public static void SetFormSettings(string application, string name, FormSettings settings)
        {
            XmlDocument document = GetDocument(application, name);
            if (document != null)
            {
                // Get the root of document
                XmlNode root = document.FirstChild;
                if (root != null)
                {
                    // Only the in-memory document is changed; nothing reaches disk until Save is
                    // called.
                    root.Attributes[c_SettingState].Value = ((int)settings.WindowState).ToString();
                    root.Attributes[c_SettingLeft].Value = settings.Left.ToString();
                    root.Attributes[c_SettingTop].Value = settings.Top.ToString();
                    root.Attributes[c_SettingWidth].Value = settings.Width.ToString();
                    root.Attributes[c_SettingHeight].Value = settings.Height.ToString();
                }
            }
        }

        public static void SetValue<T>(string application, string name, string key, T keyValue)
        {
            // FormSettings values are stored as root attributes; every other value is stored as
            // the text of a child element named by key.
            if (keyValue is FormSettings)
            {
                SetFormSettings(application, name, Toolbox.ConvertGeneric<FormSettings>(keyValue));
            }
            else
            {
                // A null reference value throws here.
                SetValue(application, name, key, keyValue.ToString());

            }
        }

        public static void SerializeValue<T>(string application, string name, string key, T keyValue)
        {
            // The object is stored as compressed and encoded text in an ordinary child element, so
            // it must be read back with DeserializeValue, not GetValue.
            SetValue(application, name, key, Toolbox.CompressAndEncodeObject(keyValue));
        }

        /// <summary>
        /// Retrieves a serialized object.
        /// </summary>
        public static T DeserializeValue<T>(string application, string name, string key)
        {
            T result = Toolbox.CastGeneric<T>(null);

            result = Toolbox.ConvertGeneric<T>(Toolbox.DecompressAndDecodeObject(GetValue(application, name, key)));

            return result;
        }

        /// <summary>
        /// Sets value to a key of a form
        /// </summary>
        /// <param name="application">Name of the application or module to retain state for.</param>
        /// <param name="name">Name of the form to retain state for</param>
        /// <param name="key">Key to set the value for</param>
        /// <param name="keyValue">Value to be set for give key</param>
        private static void SetValue(string application, string name, string key, string keyValue)
        {
            XmlDocument document = GetDocument(application, name);
            if (document != null)
            {
                // Get the root of document
                XmlNode root = document.FirstChild;
                // Try to get node for the key
                XmlNode node = root.SelectSingleNode(key);
                // If node exists already then set the value otherwise create new node
                if (node != null)
                {
                    node.InnerText = keyValue;
                }
                else
                {
                    XmlElement element = document.CreateElement(key);
                    element.InnerText = keyValue;
                    root.AppendChild(element);
                }
            }
        }

        public static bool FileExists(string application, string name)
        {
            return File.Exists(FullPath(application, name));
        }

        public static string FullPath(string application, string name)
        {
            string result = string.Empty;
            string fileName = string.Empty;
            // A null application or name throws here, before any file access.
            application = application.Trim();
            name = name.Trim();

            // An empty name would leave a file name of only the application or nothing at all, so
            // it is rejected.
            if (name.Length == 0)
            {
                throw new ArgumentOutOfRangeException("name", "Cannot be empty or spaces.");
            }

            // For example, application "Sales" and name "Main" give "Sales.Main.config" in the
            // settings folder; an empty application gives "Main.config".
            if (application.Length > 0)
            {
                fileName = string.Format("{0}.{1}", application, name);
            }
            else
            {
                fileName = name;
            }
            result = Path.Combine(Toolbox.GetApplicationDataDirectory(c_settingsPath), fileName);
            // The extension is checked without regard to case, so a name already ending in
            // ".config" or ".CONFIG" is not given a second one.
            if (!result.EndsWith(c_settingsExtension, true, CultureInfo.CurrentCulture))
            {
                result = result + c_settingsExtension;
            }

            return result;
        }

        public static XmlDocument GetDocument(string application, string name, out bool fileExists)
        {
            // The existence flag reflects the file on disk before the call, even though the
            // document returned may already be cached or newly created.
            fileExists = FileExists(application, name);
            return GetDocument(application, name);
        }

        /// <summary>
        /// Retrieves full path XML document containing all previously stored settings.
        /// </summary>
        /// <param name="application">Application name</param>
        /// <param name="name">Name of the form to retain state for</param>
        /// <returns>XML document</returns>
        public static XmlDocument GetDocument(string application, string name)
        {
            // Recreated if cleared elsewhere, so lookups never hit a null cache.
            if (_documents == null)
            {
                _documents = new Dictionary<string, XmlDocument>();
            }

            string documentName = FullPath(application, name);

            // If the file exists and there is no document in memory the load it in memory
            if (!_documents.ContainsKey(documentName))
            {
                XmlDocument document = new XmlDocument();

                // Open application settings
                if (File.Exists(documentName))
                {
                    try
                    {
                        document.Load(documentName);
                    }
                    catch (XmlException)
                    {
                        // A malformed file is replaced in memory by a blank settings root, so its
                        // old contents are lost once Save writes this document back.
                        document.LoadXml("<Settings State=\"0\" Left=\"0\" Top=\"0\" Width=\"0\" Height=\"0\" />");
                    }
                }
                else
                {
                    // Initialize setting document
                    document.LoadXml("<Settings State=\"0\" Left=\"0\" Top=\"0\" Width=\"0\" Height=\"0\" />");

                }
                _documents.Add(documentName, document);
            }
            return _documents[documentName];
        }

        public static void Save()
        {
            XmlDocument document;

            // Each cached document is written back to its own path, including ones that were only
            // read and never changed.
            foreach (string path in _documents.Keys)
            {
                if (_documents.TryGetValue(path, out document))
                {
                    document.Save(path);
                    document = null;
                }
            }
        }


        #endregion
    }
}
