/*
 * Parses one pipe-separated vehicle record into named string fields by position: field 4 is the
 * number plate, 9 the date and 13 the contact number, while the Param fields hold the positions
 * that have no name.
 */
using System;

namespace LPRCommon.Unicode
{
    [Serializable]
    public class UnicodeResultClass
    {
        /// <summary>
        /// Assigns only the positions present: "A|B|C" fills Param0 to Param2 and leaves the rest
        /// null, and anything past position 13 is ignored. A null argument throws from Split.
        /// </summary>
        public UnicodeResultClass(string content)
        {
            String[] Values = content.Split('|');

            for (int x = 0; x < Values.Length; x++)
            {
                switch (x)
                {
                    case 0: this.Param0			= Values[0]; break;
                    case 1: this.Param1			= Values[1]; break;
                    case 2: this.Param2			= Values[2]; break;
                    case 3: this.Param3			= Values[3]; break;
                    case 4: this.NumberPlate	= Values[4]; break;
                    case 5: this.EngineNumber	= Values[5]; break;
                    case 6: this.VinChasis		= Values[6]; break;
                    case 7: this.CaseNo			= Values[7]; break;
                    case 8: this.Station		= Values[8]; break;
                    case 9: this.Date			= Values[9]; break;
                    case 10: this.VehicleDescription = Values[10]; break;
                    case 11: this.Reason		= Values[11]; break;
                    case 12: this.Param12		= Values[12]; break;
                    case 13: this.ContactNumber	= Values[13]; break;
                }
            }
        }

        public String Param0;
        public String Param1;
        public String Param2;
        public String Param3;
        public String NumberPlate;
        public String EngineNumber;
        public String VinChasis;
        public String CaseNo;
        public String Station;
        public String Date;
        public String VehicleDescription;
        public String Reason;
        public String Param12;
        public String ContactNumber;
    }
}
