/*
 * Carries one rate for a pairing of the PTRFeeSch and PTRPrsTyp codes, with a row timestamp in
 * PTRTimeStamp.
 */
using System;
using ZalsaRen.PM.DJango.Contracts;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class PersTypRate
    {
        public string PTRFeeSch { get; set; }

        public string PTRPrsTyp { get; set; }

        public decimal PTRRate { get; set; }

        public Byte[] PTRTimeStamp { get; set; }
    }
}
