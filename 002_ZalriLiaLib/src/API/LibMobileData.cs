/*
 * SetData turns NMEA, a comma-separated cell record, together with NetworkTypeId into numeric and
 * text fields. Any parse failure is swallowed, which leaves the fields set before the failure as
 * they are.
 */
using ZalriLia.Lib.Models;
using System;

namespace ZalriLia.Lib.API
{
    public class LibMobileData
    {
        public string NMEA { get; set; }
        public string NetworkTypeId { get; set; }
        public byte NetworkTypeIdByte { get; set; }
        public int CountryId { get; set; }
        public int MobileId { get; set; }
        public int Lac { get; set; }
        public int CellId { get; set; }
        public string NetworkType { get; set; }
        public string MobileCompany { get; set; }

        public void SetData() {
            try
            {
                
            
            if (!string.IsNullOrEmpty(NMEA))
            {
                // Empty fields are dropped before counting, and the record is used only when
                // exactly four fields remain: field 1 as country-mobile, field 2 as hex LAC, field
                // 3 as decimal cell id. Example: "x,222-10,0x1A2B,12345" gives CountryId 222,
                // MobileId 10 and CellId 12345.
                var arrValues = NMEA.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (arrValues.Length == 4)
                {
                    var arrMobileIds = arrValues[1].Split('-');
                    if (arrMobileIds.Length == 2)
                    {
                        CountryId = Convert.ToInt32(arrMobileIds[0]);
                        MobileId = Convert.ToInt32(arrMobileIds[1]);
                    }
                    Lac = APIHelper.HexToInt(arrValues[2].Replace("0x", ""));
                    CellId = Convert.ToInt32(arrValues[3]);

                }
                byte intNetworkTypeid;
                // This runs only when NMEA is non-empty. Codes other than 2, 3 and 4 leave
                // NetworkType unchanged, and NetworkTypeIdByte is not set here.
                if (byte.TryParse(NetworkTypeId,out intNetworkTypeid))
                {
                    switch (intNetworkTypeid)
                    {
                        case 2:
                            NetworkType = "gsm";
                            break;
                        case 3:
                            NetworkType = "umts";
                            break;
                        case 4:
                            NetworkType = "lte";
                            break;


                        default:
                            break;
                    }
                }
            }
            }
            catch
            {

                
            }
        }

    }
}
