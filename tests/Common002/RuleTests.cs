/*
 * Pins the edge and error cases of the Alrodor.Common jobs: empty input and bad keys in
 * cryptography, altered or missing files, unreadable serialized data, settings file naming and bad
 * settings files, form sizes, registry seeding from the machine key, resource fallbacks, the
 * search-term grammar and its errors, unknown enum text and data-conflict messages. It borrows
 * TempDir, FirmSettings and OrderType from JobTests and shares the Common002 collection, so the
 * two classes do not run side by side. The temporary files, directories and registry keys it
 * creates are GUID-named and removed at the end.
 */
using System;
using System.ComponentModel;
using System.IO;
using Alrodor.Common;
using Alrodor.Common.Cryptography;
using Alrodor.Common.Exceptions;
using Alrodor.Common.Search;
using Microsoft.Win32;
using Xunit;
using FormSettings = Alrodor.Common.StateRetention.FormSettings;
using FormWindowState = System.Windows.Forms.FormWindowState;

namespace Tests.Common002
{
    /// <summary>The rules and error paths the 002 jobs rest on.</summary>
    [Collection("Common002")]
    public class RuleTests
    {
        [Fact]
        public void CryptographyGivesEmptyForEmptyInputAndRejectsABadKey()
        {
            var helper = new CryptographyHelper();

            // Empty or null input gives an empty string from Encrypt, Decrypt, Hash and
            // GetMd5Hash. The static Decrypt also returns empty for empty data with an invalid
            // key, while the static Encrypt throws InvalidOperationException for that key.
            Assert.Equal(new[] { "", "", "", "", "" }, new[] { helper.Encrypt(""), helper.Decrypt((string)null), CryptographyHelper.Hash(""),
                CryptographyHelper.GetMd5Hash(null), CryptographyHelper.Decrypt("not a key", "") });
            Assert.Throws<InvalidOperationException>(() => CryptographyHelper.Encrypt("not a key", "value"));
        }

        [Fact]
        public void FileEncryptionRejectsAnAlteredFileAndCompressionAMissingInput()
        {
            string dir = JobTests.TempDir();
            File.WriteAllText(Path.Combine(dir, "plain.txt"), new string('x', 1000));
            FileEncryption.EncryptFile(Path.Combine(dir, "plain.txt"), Path.Combine(dir, "enc.bin"), "pw", (min, max, value) => { });
            byte[] encrypted = File.ReadAllBytes(Path.Combine(dir, "enc.bin"));
            // Flipping one bit at byte 500 makes decryption throw CryptoHelpException.
            encrypted[500] ^= 1;
            File.WriteAllBytes(Path.Combine(dir, "enc.bin"), encrypted);

            Assert.Throws<CryptoHelpException>(() => FileEncryption.DecryptFile(Path.Combine(dir, "enc.bin"), Path.Combine(dir, "dec.txt"), "pw", (min, max, value) => { }));
            // A missing input throws FileNotFoundException, and no output file is left behind.
            Assert.Throws<FileNotFoundException>(() => FileCompression.CompressFile(Path.Combine(dir, "missing.txt"), Path.Combine(dir, "out.gz")));
            Assert.False(File.Exists(Path.Combine(dir, "out.gz")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SerializationHelperGivesNullForWhatItCannotRead()
        {
            string dir = JobTests.TempDir();
            // The file holds text that is not a serialized object.
            File.WriteAllText(Path.Combine(dir, "bad.fse"), "bm90IGEgZ3JhcGg=");

            // Deserialize returns null for a missing file, for unreadable content and for an empty
            // stream, rather than throwing.
            Assert.Null(SerializationHelper.Deserialize(Path.Combine(dir, "missing.fse"), null));
            Assert.Null(SerializationHelper.Deserialize(Path.Combine(dir, "bad.fse"), null));
            Assert.Null(SerializationHelper.Deserialize(new MemoryStream(), null));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The file name is the application, a dot, the trimmed name and .config. An empty
        /// application drops its part, and a name already ending in .config, in any case, does not
        /// get a second suffix.
        /// </summary>
        [Theory]
        [InlineData("Sales", "Main", "Sales.Main.config")]
        [InlineData("", " Main ", "Main.config")]
        [InlineData("Sales", "Main.CONFIG", "Sales.Main.CONFIG")]
        public void StateRetentionNamesItsSettingsFile(string application, string name, string fileName)
        {
            Assert.Equal(fileName, Path.GetFileName(StateRetention.FullPath(application, name)));
        }

        [Fact]
        public void StateRetentionRejectsAnEmptyNameAndReadsMissingValuesAsEmpty()
        {
            string app = "Tests002-" + Guid.NewGuid().ToString("N");

            // A name of only spaces throws. With no file present, missing values read as 0 for
            // int, "" for string and null for a deserialized array, and FileExists stays false.
            Assert.Throws<ArgumentOutOfRangeException>(() => StateRetention.FullPath(app, " "));
            Assert.Equal(0, StateRetention.GetValue<int>(app, "Main", "Count"));
            Assert.Equal("", StateRetention.GetValue<string>(app, "Main", "Title"));
            Assert.Null(StateRetention.DeserializeValue<int[]>(app, "Main", "Recent"));
            Assert.False(StateRetention.FileExists(app, "Main"));
        }

        /// <summary>
        /// A non-numeric Left and a truncated element both read back as a default FormSettings.
        /// </summary>
        [Theory]
        [InlineData("<Settings State=\"2\" Left=\"x\" Top=\"1\" Width=\"1\" Height=\"1\" />")]
        [InlineData("<Settings State=\"2\"")]
        public void StateRetentionReadsABadSettingsFileAsEmptyFormSettings(string contents)
        {
            string app = "Tests002-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(StateRetention.FullPath(app, "Main"), contents);

            Assert.Equal(new FormSettings(), StateRetention.GetFormSettings(app, "Main"));
            File.Delete(StateRetention.FullPath(app, "Main"));
        }

        [Theory]
        [InlineData(100, 200, FormWindowState.Normal, true)]
        [InlineData(0, 200, FormWindowState.Normal, false)]
        [InlineData(0, 0, FormWindowState.Maximized, true)]
        public void FormSettingsNeedASizeUnlessMaximized(int height, int width, FormWindowState state, bool valid)
        {
            // A height of 0 makes a Normal window invalid, while a Maximized window is valid even
            // at 0 by 0.
            Assert.Equal(valid, new FormSettings(0, 0, height, width, state).IsValid());
        }

        [Fact]
        public void RegistryConfigurationSeedsTheUserOnceFromTheMachineAndAppliesDefaults()
        {
            string subKey = @"Software\Tests002-" + Guid.NewGuid().ToString("N");
            using (RegistryKey machine = Registry.LocalMachine.CreateSubKey(subKey))
            {
                machine.SetValue("Title", "Machine");
            }

            // The first construction with copyFromLocalMachine copies the machine value into the
            // new user key, so Title is Machine and Count takes its default of 7 without
            // LoadConfig.
            var seeded = new FirmSettings(subKey, true);
            // Once the user key exists, a changed machine value is not copied again, so the second
            // instance still loads Machine.
            Registry.LocalMachine.CreateSubKey(subKey).SetValue("Title", "Changed");
            var again = new FirmSettings(subKey, true);
            again.LoadConfig();

            Assert.Equal(new object[] { "Machine", 7 }, new object[] { seeded.Title, seeded.Count });
            Assert.Equal("Machine", again.Title);
            Registry.CurrentUser.DeleteSubKeyTree(subKey);
            Registry.LocalMachine.DeleteSubKeyTree(subKey);
        }

        [Fact]
        public void ResourceManagementFallsBackWhenAResourceIsMissing()
        {
            var assembly = typeof(RuleTests).Assembly;

            // A missing resource set returns the key itself. The TableColumnNames type does the
            // same, Other returns an empty string, and a missing embedded resource gives null or
            // an empty path.
            Assert.Equal("Grid.Width", ResourceManagement.GetResource("Missing002", assembly, "Grid.Width"));
            Assert.Equal("Client.CliName", ResourceManagement.GetResource(ResourceManagement.ResourceType.TableColumnNames, "Client.CliName"));
            Assert.Equal("", ResourceManagement.GetResource(ResourceManagement.ResourceType.Other, "Client.CliName"));
            Assert.Null(ResourceManagement.GetEmbeddedResource(assembly, "missing.txt"));
            Assert.Equal("", ResourceManagement.GetEmbeddedFile(assembly, "missing.txt"));
        }

        /// <summary>
        /// A trailing * matches the start of a word, either after a non-letter or at the field
        /// start, and a leading * matches the end of a word. Stars on both sides match a plain
        /// substring, and ? matches one character. A quote is doubled, a quoted phrase counts as
        /// one term, and operators and parentheses pass through. Whole-word mode tries the term
        /// inside, at the start, at the end and alone.
        /// </summary>
        [Theory]
        [InlineData("smi*", false, "(((###FIELD### LIKE '%[^a-z]smi%') OR (###FIELD### LIKE 'smi%')) )")]
        [InlineData("*ith", false, "(((###FIELD### LIKE '%ith[^a-z]%') OR (###FIELD### LIKE '%ith')) )")]
        [InlineData("*mit*", false, "((###FIELD### LIKE '%mit%') )")]
        [InlineData("s?th", false, "(###FIELD### LIKE '%s_th%' )")]
        [InlineData("o'neil", false, "(###FIELD### LIKE '%o''neil%' )")]
        [InlineData("\"John Smith\" and x", false, "(###FIELD### LIKE '%john smith%' and ###FIELD### LIKE '%x%' )")]
        [InlineData("a and (b or c)", false, "(###FIELD### LIKE '%a%' and ( ###FIELD### LIKE '%b%' or ###FIELD### LIKE '%c%' ) )")]
        [InlineData("smith", true, "(((###FIELD### LIKE '%[^a-z]smith[^a-z]%') OR (###FIELD### LIKE 'smith[^a-z]%') OR (###FIELD### LIKE '%[^a-z]smith') OR (###FIELD### LIKE 'smith')) )")]
        public void SearchTermsTranslateWildcardsQuotesAndOperators(string terms, bool wholeWord, string condition)
        {
            Assert.Equal(condition, SearchTermProcessing.Process(terms, wholeWord));
        }

        /// <summary>
        /// An opening or closing parenthesis without its partner throws SearchTermsException.
        /// </summary>
        [Theory]
        [InlineData("(smith")]
        [InlineData("smith)")]
        public void SearchTermsRejectUnbalancedParentheses(string terms)
        {
            Assert.Throws<SearchTermsException>(() => SearchTermProcessing.Process(terms, false));
        }

        [Fact]
        public void EnumTextValueRejectsUnknownTextAndTheDateModeConverterFallsBackToAll()
        {
            // Plain has no text attribute, so its name is not accepted as text. The DateMode
            // converter maps unknown text to All.
            Assert.Throws<ArgumentOutOfRangeException>(() => EnumTextValueAttribute.GetEnumValue("Plain", typeof(OrderType)));
            Assert.Equal(DateMode.All, TypeDescriptor.GetConverter(typeof(DateMode)).ConvertFromString("Next year"));
        }

        [Theory]
        [InlineData("ErrorNumber=50101", DataConflictType.RowDeleted, 0)]
        [InlineData("Deadlock. EntryID=12", DataConflictType.None, 12)]
        public void DataConflictMessagesGiveTheConflictTypeAndEntry(string message, DataConflictType type, int entryId)
        {
            // Error number 50101 marks a deleted row, with EntryId 0 when no EntryID is given.
            // Without an ErrorNumber the type is None, but EntryID is still read.
            var conflict = new AlrodorDataConflictException(message, new Exception("inner"));

            Assert.Equal(new object[] { type, entryId }, new object[] { conflict.ConflictType, conflict.EntryId });
        }
    }
}
