/*
 * Carries one set of control settings as settable properties with no behavior of its own. Numeric
 * members are nullable, so an unset value reads as null rather than zero, and string members
 * default to null.
 */
using System;

namespace ZalsaRen.AlrodorGo.Entities
{
    public class ControlEntity
    {
        public string Access_level { get; set; }

        public string Dept { get; set; }

        public Int16? Dc_plus_days { get; set; }

        public string Lic_name { get; set; }

        public int? Cksum { get; set; }

        public string Control1 { get; set; }

        public string Con_fld1 { get; set; }

        public string Con_fld2 { get; set; }

        public string Open_scr { get; set; }

        public int? Cal_start { get; set; }

        public string Wp_start { get; set; }

        public string Init_tt { get; set; }

        /// <summary>
        /// The five O_name and five O_line properties are independent numbered slots, and nothing
        /// here pairs them or limits their count.
        /// </summary>
        public string O_name01 { get; set; }

        public string O_name02 { get; set; }

        public string O_name03 { get; set; }

        public string O_name04 { get; set; }

        public string O_name05 { get; set; }

        public string O_line01 { get; set; }

        public string O_line02 { get; set; }

        public string O_line03 { get; set; }

        public string O_line04 { get; set; }

        public string O_line05 { get; set; }

        public string Sysid { get; set; }

        public string Created_by { get; set; }

        /// <summary>
        /// Dates and times are kept as nullable integers rather than DateTime, so any conversion
        /// happens outside this class.
        /// </summary>
        public int? C_date { get; set; }

        public int? C_time { get; set; }

        public int? M_date { get; set; }

        public int? M_time { get; set; }
    }
}
