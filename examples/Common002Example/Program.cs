/*
 * Runs a handful of Alrodor.Common helpers and prints their results. These are an encrypt and
 * decrypt round trip, an MD5 hash, compression of a temporary file, search-term processing, a
 * two-task list, and a data-conflict exception built from a message text. Each step stands alone
 * and shares nothing with the others.
 */
using System;
using System.IO;
using Alrodor.Common;
using Alrodor.Common.Cryptography;
using Alrodor.Common.Exceptions;
using Alrodor.Common.Search;

namespace Common002Example
{
    /// <summary>
    /// Makes a few calls of 002 Alrodor.Common and prints what they return.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var crypto = new CryptographyHelper();
            string cipher = crypto.Encrypt("Matter 1001: 2.5 hours");
            Console.WriteLine("Encrypt:        " + cipher);
            // A separate helper built from the first one's Key and Salt does the decryption. The
            // round trip therefore rests on those two values rather than on the same instance.
            Console.WriteLine("Decrypt:        " + new CryptographyHelper(crypto.Key, crypto.Salt).Decrypt(cipher));
            Console.WriteLine("GetMd5Hash:     " + CryptographyHelper.GetMd5Hash("abc"));

            string plain = Path.GetTempFileName(), packed = plain + ".gz";
            // A thousand copies of the 20-character line make 20,000 bytes of highly repetitive
            // text, which gives the compression something to shrink.
            File.WriteAllText(plain, string.Concat(System.Linq.Enumerable.Repeat("TimeEntry;1001;2.50\n", 1000)));
            FileCompression.CompressFile(plain, packed);
            Console.WriteLine("CompressFile:   {0} bytes -> {1} bytes", new FileInfo(plain).Length, new FileInfo(packed).Length);
            // Both temporary files are removed only after their lengths have been printed.
            File.Delete(plain);
            File.Delete(packed);

            Console.WriteLine("Search terms:   " + SearchTermProcessing.Process("smith* and \"law firm\"", false));

            var tasks = new TaskList(new Task(1, 17, 5, "R5", 1, RuleTypeCode.Text, SeverityTypeCode.Warning, "Name", "Name is too long"));
            tasks.Add(new Task(1, 0, 6, "R6", 2, RuleTypeCode.EmptyField, SeverityTypeCode.Error, "Code", "Code is empty", "Enter a code"));
            Console.WriteLine("TaskList:       {0} tasks, level {1}, first {2}", tasks.Count, tasks.TaskLevel, tasks[0]);

            var conflict = new AlrodorDataConflictException("Row changed. ErrorNumber=50100 EntryID=42");
            Console.WriteLine("Data conflict:  {0}, entry {1}", conflict.ConflictType, conflict.EntryId);
        }
    }
}
