/*
 * Runs one end-to-end test per Alrodor.Common job: cryptography and key exchange, file encryption,
 * compression, binary serialization, saved form state, registry-backed settings, localized
 * property grids, resources, search-term translation, task lists, enum text and the exception
 * types. Tests that touch disk work in a unique directory from TempDir, and tests that use the
 * registry or the state folder use a GUID-named key or application; these tests delete what they
 * create. Both test classes share the Common002 collection, so xUnit runs them one after the
 * other. FirmSettings, GridSettings and OrderType at the end are the sample types the tests drive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using Alrodor.Attributes;
using Alrodor.Common;
using Alrodor.Common.Cryptography;
using Alrodor.Common.Exceptions;
using Alrodor.Common.Globalization;
using Alrodor.Common.Search;
using Microsoft.Win32;
using Xunit;
using Task = Alrodor.Common.Task;

namespace Tests.Common002
{
    /// <summary>One test per job C1-C12 of 002 Alrodor.Common.</summary>
    [Collection("Common002")]
    public class JobTests
    {
        /// <summary>
        /// Each call makes a new GUID-named directory under the system temp path, so repeated runs
        /// do not share files. The caller deletes the directory.
        /// </summary>
        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "common002-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void C1_CryptographyHelperEncryptsExchangesKeysSignsAndHashes()
        {
            // The sentence is repeated 40 times so the plain text spans many cipher blocks.
            string plain = string.Concat(Enumerable.Repeat("Matter 1001: research, 2.5 hours. ", 40));
            var sender = new CryptographyHelper();
            string cipher = sender.Encrypt(plain);
            // A second helper built from the sender's Key and Salt decrypts the text, so that pair
            // is enough for decryption.
            Assert.Equal(plain, new CryptographyHelper(sender.Key, sender.Salt).Decrypt(cipher));

            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                string publicKey = rsa.ToXmlString(false), privateKey = rsa.ToXmlString(true);
                var receiver = new CryptographyHelper();
                // The sender encrypts its key and salt with the receiver's RSA public key. After
                // the receiver decrypts both with the private key, it can read the same cipher
                // text.
                receiver.DecryptKey(privateKey, sender.EncryptKey(publicKey));
                receiver.DecryptSalt(privateKey, sender.EncryptSalt(publicKey));
                Assert.Equal(plain, receiver.Decrypt(cipher));

                string signature = CryptographyHelper.SignValue(privateKey, "approved");
                Assert.True(CryptographyHelper.VerifySignature(publicKey, "approved", signature));
                // Changing the signed value by one character makes verification fail.
                Assert.False(CryptographyHelper.VerifySignature(publicKey, "approved!", signature));
            }

            // Hashing with a salt equals hashing the value and salt joined together. The unsalted
            // hash is the Base64 of 64 bytes.
            Assert.Equal(CryptographyHelper.Hash("pwsalt"), CryptographyHelper.Hash("pw", "salt"));
            Assert.Equal(64, Convert.FromBase64String(CryptographyHelper.Hash("pw")).Length);
            // GetMd5Hash returns lowercase hex: 32 characters for the 16-byte digest.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptographyHelper.GetMd5Hash("abc"));
        }

        [Fact]
        public void C2_FileEncryptionRoundTripsAFileAndReportsProgress()
        {
            string dir = TempDir();
            // A Random seeded with 2 gives the same 300,000 bytes on every run. The last value the
            // progress callback receives must equal that byte count.
            var data = new byte[300000];
            new Random(2).NextBytes(data);
            File.WriteAllBytes(Path.Combine(dir, "plain.bin"), data);
            long done = 0;

            FileEncryption.EncryptFile(Path.Combine(dir, "plain.bin"), Path.Combine(dir, "enc.bin"), "pw", (min, max, value) => done = value);
            Assert.Equal(data.Length, done);
            // Decrypting with the same password must give back the original bytes.
            FileEncryption.DecryptFile(Path.Combine(dir, "enc.bin"), Path.Combine(dir, "dec.bin"), "pw", (min, max, value) => { });

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "dec.bin")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void C3_FileCompressionRoundTripsAFile()
        {
            string dir = TempDir();
            // 50,000 copies of one line make highly repetitive text, and the compressed file must
            // be smaller than a tenth of its length.
            string text = string.Concat(Enumerable.Repeat("TimeEntry;1001;2.50;Research\n", 50000));
            File.WriteAllText(Path.Combine(dir, "a.txt"), text);

            FileCompression.CompressFile(Path.Combine(dir, "a.txt"), Path.Combine(dir, "a.gz"));
            FileCompression.DecompressFile(Path.Combine(dir, "a.gz"), Path.Combine(dir, "b.txt"));

            Assert.True(new FileInfo(Path.Combine(dir, "a.gz")).Length < text.Length / 10);
            Assert.Equal(text, File.ReadAllText(Path.Combine(dir, "b.txt")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void C4_SerializationHelperReadsBackFromFileAndStream()
        {
            string dir = TempDir();
            var value = new List<string> { "1001", "Research" };
            SerializationHelper.Serialize(value, Path.Combine(dir, "thing.fse"));
            // This stream is written directly with BinaryFormatter and read through an
            // AssemblySerializationBinder for List<string>. The file is read with no binder.
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);

            Assert.Equal(value, (List<string>)SerializationHelper.Deserialize(Path.Combine(dir, "thing.fse"), null));
            Assert.Equal(value, (List<string>)SerializationHelper.Deserialize(stream, new AssemblySerializationBinder(typeof(List<string>))));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void C5_StateRetentionSavesValuesObjectsAndFormSettings()
        {
            // A GUID-named application keeps this test's settings file apart. Cleanup deletes
            // every Tests002-* file in the folder, including any left by earlier runs.
            string app = "Tests002-" + Guid.NewGuid().ToString("N");
            var form = new StateRetention.FormSettings(10, 20, 300, 400, FormWindowState.Maximized);
            StateRetention.SetValue(app, "Main", "Count", 42);
            // An empty key stores the form settings as attributes. The constructor order is top,
            // left, height, width, state, so (10, 20, 300, 400, Maximized) is written as Top 10,
            // Left 20, Height 300, Width 400 and State 2.
            StateRetention.SetValue(app, "Main", "", form);
            StateRetention.SerializeValue(app, "Main", "Recent", new List<int> { 1001, 1002 });
            // Save writes the values set above, so the file can then be read back.
            StateRetention.Save();

            string saved = File.ReadAllText(StateRetention.FullPath(app, "Main"));
            Assert.Contains("<Count>42</Count>", saved);
            Assert.Contains("State=\"2\" Left=\"20\" Top=\"10\" Width=\"400\" Height=\"300\"", saved);
            Assert.True(StateRetention.KeyExists(app, "Main", "Recent"));
            Assert.Equal(42, StateRetention.GetValue<int>(app, "Main", "Count"));
            // A null key reads the form settings stored under the empty key.
            Assert.Equal(form, StateRetention.GetValue<StateRetention.FormSettings>(app, "Main", null));
            Assert.Equal(new List<int> { 1001, 1002 }, StateRetention.DeserializeValue<List<int>>(app, "Main", "Recent"));
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(StateRetention.FullPath(app, "Main")), "Tests002-*"))
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void C6_RegistryConfigurationSavesAndLoadsItsConfigItems()
        {
            // A new GUID-named key under the current user starts absent, so KeyExists is false
            // until SaveConfig writes it.
            string subKey = @"Software\Tests002-" + Guid.NewGuid().ToString("N");
            var saved = new FirmSettings(subKey, false) { Title = "Firm", Count = 3, Rate = 1.5, When = new DateTime(2024, 5, 1, 12, 30, 0) };
            Assert.False(saved.KeyExists);
            saved.SaveConfig();

            var loaded = new FirmSettings(subKey, false);
            loaded.LoadConfig();

            Assert.True(loaded.KeyExists);
            // A fresh instance must load every property unchanged, the DateTime included.
            Assert.Equal(new object[] { "Firm", 3, 1.5, saved.When }, new object[] { loaded.Title, loaded.Count, loaded.Rate, loaded.When });
            Registry.CurrentUser.DeleteSubKeyTree(subKey);
        }

        [Fact]
        public void C7_GlobalizedObjectOrdersPropertiesAndLocalizesNamesAndDescriptions()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(new GridSettings());

            // Visible has no order attribute and comes first, then Caption with order 1 and Width
            // with order 2.
            Assert.Equal(new[] { "Visible", "Caption", "Width" }, properties.Cast<PropertyDescriptor>().Select(p => p.Name));
            // Width's name and description come from the Common002Labels resources under the Grid
            // prefix. Caption has no GlobalizedProperty, so it keeps its own name and has an empty
            // description.
            Assert.Equal("Column width", properties["Width"].DisplayName);
            Assert.Equal("Width of the column in pixels", properties["Width"].Description);
            Assert.Equal("Caption", properties["Caption"].DisplayName);
            Assert.Equal("", properties["Caption"].Description);
        }

        [Fact]
        public void C8_ResourceManagementReadsStringsAndEmbeddedResources()
        {
            var assembly = typeof(JobTests).Assembly;

            // This is the same Grid.Width entry that labels GridSettings.Width.
            Assert.Equal("Column width", ResourceManagement.GetResource("Common002Labels", assembly, "Grid.Width"));
            Assert.NotNull(ResourceManagement.GetEmbeddedResource(assembly, "Common002Labels.resources"));
            // GetEmbeddedFile writes the embedded resource to a file and returns its path, which
            // the test then deletes.
            string file = ResourceManagement.GetEmbeddedFile(assembly, "Common002Labels.resources");
            Assert.True(new FileInfo(file).Length > 0);
            File.Delete(file);
        }

        [Fact]
        public void C9_SearchTermsBecomeAWhereCondition()
        {
            // Terms are lowercased, each is wrapped in %...% against the ###FIELD### placeholder,
            // and they are joined with or when no operator is given.
            Assert.Equal("(###FIELD### LIKE '%smith%' or ###FIELD### LIKE '%jones%' )", SearchTermProcessing.Process("Smith jones", false));
        }

        [Fact]
        public void C10_TaskListKeepsTasksAndTheirMostSevereLevel()
        {
            // The first task carries item value 17 and severity Warning. The second passes 0 as
            // its item value and supplies its own instructions.
            var list = new TaskList(new Task(1, 17, 5, "R5", 1, RuleTypeCode.Text, SeverityTypeCode.Warning, "Name", "Name is too long"));
            list.Add(new Task(1, 0, 6, "R6", 2, RuleTypeCode.EmptyField, SeverityTypeCode.Error, "Code", "Code is empty", "Enter a code"));
            // Adding null is ignored, so the count stays at 2.
            list.Add(null);
            int raised = 0;
            list[0].SeverityChanged += task => raised++;
            // Setting the severity the task already has raises no event. Only the change to
            // Information counts, so raised ends at 1.
            list[0].Severity = SeverityTypeCode.Warning;
            list[0].Severity = SeverityTypeCode.Information;
            list[1].Instructions = "Type a code";
            var merged = new TaskList();

            Assert.Equal(2, list.Count);
            Assert.Equal(SeverityTypeCode.Error, list.TaskLevel);
            Assert.Equal(1, raised);
            // Instructions default to the message when none are given, and an assigned value
            // replaces them.
            Assert.Equal("Name is too long", list[0].Instructions);
            Assert.Equal("Type a code", list[1].Instructions);
            // ToString shows the first two arguments in brackets, then the field name and the
            // current severity.
            Assert.Equal("[1|17]Name:  Information", list[0].ToString());
            // An item value of 0 is shown as New Entry.
            Assert.Equal(new[] { "17", "New Entry" }, new[] { list[0].ItemValue, list[1].ItemValue });
            // Merging into an empty list returns true and carries Error over as the level.
            Assert.True(merged.Merge(list));
            Assert.Equal(SeverityTypeCode.Error, merged.TaskLevel);
        }

        [Fact]
        public void C11_EnumTextValueMapsEnumsToTextAndBack()
        {
            // An enum member without EnumTextValue gives its own name, and the text maps back to
            // the member.
            Assert.Equal("Due Date", EnumTextValueAttribute.GetEnumTextValue(OrderType.DueDate));
            Assert.Equal("Plain", EnumTextValueAttribute.GetEnumTextValue(OrderType.Plain));
            Assert.Equal(OrderType.DueDate, EnumTextValueAttribute.GetEnumValue("Due Date", typeof(OrderType)));
            // DateMode's type converter uses the same texts in both directions.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(DateMode));
            Assert.Equal("This week", converter.ConvertToString(DateMode.ThisWeek));
            Assert.Equal(DateMode.LastMonth, converter.ConvertFromString("Last month"));
        }

        [Fact]
        public void C12_ExceptionsCarryTheirDetails()
        {
            // ErrorNumber=50100 in the message marks a modified row, and EntryID=42 is parsed into
            // EntryId. The object argument becomes Row.
            var conflict = new AlrodorDataConflictException("Row changed. ErrorNumber=50100 EntryID=42", (object)"row");
            var detail = new XmlDocument();
            // One SqlError sits under errors and one directly under detail; both numbers are
            // collected in document order.
            detail.LoadXml("<detail><errors><SqlError number=\"547\"/></errors><SqlError number=\"2627\"/></detail>");
            // The SOAP exception becomes the inner exception and supplies the message.
            var soap = new SoapException("Insert failed", SoapException.ClientFaultCode, "", detail.DocumentElement);
            var sql = new AlrodorSqlException(soap);

            Assert.Equal(new object[] { DataConflictType.RowModified, 42, "row" }, new[] { conflict.ConflictType, conflict.EntryId, conflict.Row });
            Assert.Equal(new List<int> { 547, 2627 }, sql.Errors);
            Assert.Same(soap, sql.InnerException);
            Assert.Equal("Insert failed", sql.Message);
            Assert.Equal("Item.CannotDelete", new CannotDeleteItemException("Item.CannotDelete").Message);
            Assert.Equal("Amount", new OutOfRangeException("Amount.Range", "Amount").PropertyName);
            // The checked-out exception is a DashboardException, and its message names who holds
            // the dashboard.
            Assert.IsAssignableFrom<DashboardException>(new DashboardIsCheckedOutException("Ann"));
            Assert.Equal("The dashboard is checked out by Ann.", new DashboardIsCheckedOutException("Ann").Message);
        }
    }

    /// <summary>
    /// Sample registry settings: each ConfigItem property is a named value under the subkey, and
    /// Count falls back to 7 when no value is stored.
    /// </summary>
    public class FirmSettings : RegistryConfiguration
    {
        public FirmSettings(string subKey, bool copyFromLocalMachine) : base(subKey, copyFromLocalMachine) { }

        [ConfigItem(Name = "Title")] public string Title { get; set; }
        [ConfigItem(Name = "Count", DefaultValue = 7)] public int Count { get; set; }
        [ConfigItem(Name = "Rate")] public double Rate { get; set; }
        [ConfigItem(Name = "When")] public DateTime When { get; set; }
    }

    /// <summary>
    /// Labels come from the Common002Labels resources with keys prefixed by Grid. Only Width is
    /// renamed, and the order attributes set the property order.
    /// </summary>
    [GlobalizedResourceName("Common002Labels")]
    [GlobalizedResourcePrefix("Grid")]
    public class GridSettings : GlobalizedObject
    {
        [GlobalizedProperty("Width"), GlobalizedPropertyOrder(2)] public int Width { get; set; }
        [GlobalizedPropertyOrder(1)] public string Caption { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// DueDate carries display text. Plain has none, so it shows its own name and cannot be parsed
    /// from text.
    /// </summary>
    public enum OrderType
    {
        [EnumTextValue("Due Date")] DueDate,
        Plain
    }
}
