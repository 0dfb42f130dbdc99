/*
 * Calls the AlrodorGo library for this machine's default company and prints what comes back. The
 * registry entry gives the server and database names that later select the LDN system parameters.
 * The user count, a few users, the registered URL, three AMP expiry answers and a composed mail
 * are printed as returned.
 */
using System;
using System.Linq;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.DataAccess.Repositories;
using ZalsaRen.AlrodorGo.Mobility;

namespace AlrodorGoExample
{
    /// <summary>
    /// Makes a few calls of the AlrodorGo library (001 with 003, 004, 005) on this machine's default company
    /// and prints what they return.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var firm = new RegistryHelper().GetAlrodorSecureKey();
            Console.WriteLine("Default company:   {0} ({1} on {2})", firm.CustomerName, firm.DatabaseName, firm.ServerName);

            var users = new UserManager().GetUsers();
            Console.WriteLine("Users:             " + users.Count);
            // The count covers every user, but only the first five are listed.
            foreach (var user in users.Take(5))
                Console.WriteLine("  {0,-6} {1,-12} {2,-24} {3}", user.User_ID, user.User_name, user.User_Description, user.MobileEmailAddr);

            var control = new ControlRepository();
            Console.WriteLine("Registered URL:    " + control.GetRegisteredURL());
            foreach (var setting in control.GetLDNSysParams(firm.ServerName, firm.DatabaseName))
                Console.WriteLine("  {0,-16} {1}", setting.SpName, setting.SpTxtValue);

            var entitlement = new EntitlementManager();
            // The three offsets show the expiry answer for an end date well ahead, one near, and
            // one a day past.
            foreach (int days in new[] { 90, 10, -1 })
                Console.WriteLine("AMP ending in {0,3} days: {1}", days, entitlement.GetAMPExpiry(DateTime.UtcNow.AddDays(days)));

            Console.WriteLine("ComposeMail:       " + EmailManager.ComposeMail("ada@firm.example"));
        }
    }
}
