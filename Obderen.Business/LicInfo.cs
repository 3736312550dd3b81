/*
 * Holds one licence record and answers questions about it. The record is built from plain values,
 * or through the long constructors from the properties another licence object exposes. Bits in
 * features switch optional functions on, dates decide the hired and expiry state, and a fixed
 * placeholder tax number marks a demo record. Every constructor and SetLicInfoDemo go through
 * SetBaseLicInfo, which assigns everything except hiredMaxUsage, validTo and licVersion, so each
 * caller sets those itself. GetSHA1 and GetCode derive a fingerprint from the name, address, post
 * and tax text, and License compares it with the text of a licence file.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obderen.Business
{
    public class LicInfo
    {
        public LicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, string sn, bool taxP, int feat) { var title = t; var title2 = t2; var title3 = t3; var address = a; var post = p; var taxInfo = taxI; var addInfo = addI; var serialNumber = sn; var taxPayer = taxP; var features = feat; var country = "Slovenija"; var countryCode = "SI"; var verFrom = new Version("1.0.0.0"); var verTo = new Version("99.99.99.99"); var license_type = LicenceTypeConst.Free; var licenceStatus = LicenceStatusConst.OK; var guid = Guid.Empty;
            SetBaseLicInfo(title, title2, title3, address, post, taxInfo, addInfo, serialNumber, taxPayer, features, "", "", "", country, countryCode, verFrom, verTo, license_type, licenceStatus, guid.ToString());
            // Setting hiredMaxUsage to the moment of construction keeps Hired true for the next 24
            // hours when the hired feature bit is set.
            hiredMaxUsage = DateTime.Now;
        }

        /// <summary>
        /// Same defaults as the short form, plus the end of the hired period given as text.
        /// </summary>
        public LicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, string sn, bool taxP, int feat, string hMaxUsage) { var title = t; var title2 = t2; var title3 = t3; var address = a; var post = p; var taxInfo = taxI; var addInfo = addI; var serialNumber = sn; var taxPayer = taxP; var features = feat; var country = "Slovenija"; var countryCode = "SI"; var verFrom = new Version("1.0.0.0"); var verTo = new Version("99.99.99.99"); var license_type = LicenceTypeConst.Free; var licenceStatus = LicenceStatusConst.OK; var guid = Guid.Empty;
            SetBaseLicInfo(title, title2, title3, address, post, taxInfo, addInfo, serialNumber, taxPayer, features, "", "", "", country, countryCode, verFrom, verTo, license_type, licenceStatus, guid.ToString());            
            try
            {
                // Eight digits in year, month, day order parse to midnight of that day, so Hired
                // lasts through the whole of it. Text in any other shape, or null, falls back to
                // the current moment.
                hiredMaxUsage = DateTime.ParseExact(hMaxUsage, "yyyyMMdd", null);
            }
            catch (Exception) { hiredMaxUsage = DateTime.Now; }
        }

        /// <summary>
        /// Full form for copying a loaded licence: the caller supplies every value, including
        /// licVersion and validTo, and the hired end is set to now.
        /// </summary>
        public LicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, string sn, bool taxP, int feat,
          string procID, string macAddress, string windowsID, string country, string countryCode, Version verFrom, Version verTo, int licenceType, int licenceStatus, string guid, int licVersion, DateTime validTo)
        {
            SetBaseLicInfo(t, t2, t3, a, p, taxI, addI, sn, taxP, feat, procID, macAddress, windowsID, country, countryCode, verFrom, verTo, licenceType, licenceStatus, guid);
            hiredMaxUsage = DateTime.Now;
            this.licVersion = licVersion;
            this.validTo = validTo;
        }

        /// <summary>
        /// Full form with the hired end as text; License uses this overload and passes the loaded
        /// licence's HiredValidTo string.
        /// </summary>
        public LicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, string sn, bool taxP, int feat, string hMaxUsage, string procID, string macAddress, string windowsID, string country, string countryCode, Version verFrom, Version verTo, int licenceType, int licenceStatus, string guid, int licVersion, DateTime validTo)
        {
            SetBaseLicInfo(t, t2, t3, a, p, taxI, addI, sn, taxP, feat, procID, macAddress, windowsID, country, countryCode, verFrom, verTo, licenceType, licenceStatus, guid);
            this.licVersion = licVersion;
            this.validTo = validTo;
            // Parsing runs after SetBaseLicInfo and the two assignments, so a bad date affects
            // only hiredMaxUsage.
            try
            {
                hiredMaxUsage = DateTime.ParseExact(hMaxUsage, "yyyyMMdd", null);
            }
            catch (Exception) { hiredMaxUsage = DateTime.Now; }
        }

        private string title;
        private string title2;
        private string title3;
        private string address;
        private string post;
        private string country;
        private string countryCode;
        private string taxInfo;
        private string addInfo;
        private string serialNumber;
        private bool taxPayer;
        /// <summary>
        /// Bit field: 1 enables RFID, 2 marks a hired licence, 4 allows licence editing and 8 turns
        /// on bill confirmation.
        /// </summary>
        private int features;
        /// <summary>
        /// End of the hired period. Hired compares it with the current time, and HiredValidTo
        /// formats it back to yyyyMMdd.
        /// </summary>
        private DateTime hiredMaxUsage;
        private string procID;
        private string macAddress;
        private string windowsID;
        private Version verFrom;
        private Version verTo;
        private DateTime validTo;
        private int licenceType;
        private int licenceStatus;
        private string guid;
        /// <summary>
        /// Manual expiry flag written through the Expired setter and cleared again by every
        /// SetBaseLicInfo call.
        /// </summary>
        private bool expired;
        /// <summary>
        /// Cache for TaxNumber; it stays null until the first read.
        /// </summary>
        private string taxNumber;
        /// <summary>
        /// Starts at 1 and changes only through the two full constructors. Values of 2 or less make
        /// NeedsReactivation true for non-demo records.
        /// </summary>
        private int licVersion = 1;

        public void AddToSerial(string snAdd)
        {
            // Appends to the end, so repeated calls accumulate. License uses this to show the
            // loaded serial in brackets after the demo serial.
            serialNumber += snAdd;
        }

        /// <summary>
        /// Assignment shared by every constructor and setter. It also clears the manual expiry
        /// flag, so a re-set record counts as expired only if validTo has passed.
        /// </summary>
        private void SetBaseLicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, string sn, bool taxP, int feat,
          string procID, string macAddress, string windowsID, string country, string countryCode, Version verFrom, Version verTo, int licenceType, int licenceStatus, string guid)
        {
            title = t;
            title2 = t2;
            title3 = t3;
            address = a;
            post = p;
            taxInfo = taxI;
            addInfo = addI;
            serialNumber = sn;
            taxPayer = taxP;
            features = feat;
            this.procID = procID;
            this.macAddress = macAddress;
            this.windowsID = windowsID;
            this.country = country;
            this.countryCode = countryCode;
            this.verFrom = verFrom;
            this.verTo = verTo;
            this.licenceType = licenceType;
            this.licenceStatus = licenceStatus;
            this.guid = guid;
            expired = false;
        }

        public void SetLicInfo(string t, string t2, string t3, string a, string p, string taxI, string addI, bool taxP, string procID, string macAddress, string windowsID, 
          string country, string countryCode, Version verFrom, Version verTo, int licenceType, int licenceStatus, string guid)
        {
            // The update is accepted only while the hired bit is set and the hired period has not
            // ended; otherwise the call does nothing.
            if (Hired)
            {
                // The current serial number and feature bits are passed back in, so those two
                // survive while every other identity and hardware field is replaced.
                SetBaseLicInfo(t, t2, t3, a, p, taxI, addI, serialNumber, taxP, features, procID, macAddress, windowsID, country, countryCode, verFrom, verTo, licenceType, licenceStatus, guid);
            }
        }

        /// <summary>
        /// Turns this record into the demo record. The tax number set here is the one Demo tests
        /// for, and validTo moves one year ahead so the record does not report as expired.
        /// </summary>
        public void SetLicInfoDemo()
        {
            var title = "»»» DEMO «««";
            var title2 = "";
            var title3 = "";
            var address = "Naslov 0";
            var post = "0000 Kraj";
            var taxInfo = "SI00000000";
            var addInfo = "S P E C I M E N T";
            var serialNumber = "DEMO/2019 ";
            var taxPayer = true;
            var features = 1; // 1 RF ID card support
            var procID = "0";
            var macAddress = "0";
            var windowsID = "0";
            var country = "Slovenija";
            var countryCode = "SI";
            var verFrom = new Version("1.0.0.0");
            var verTo = new Version("99.99.99.99");
            var license_type = LicenceTypeConst.Standard;
            var licenceStatus = LicenceStatusConst.OK;
            var guid = Guid.Empty;
            SetBaseLicInfo(title, title2, title3, address, post, taxInfo, addInfo, serialNumber, taxPayer, features, procID, macAddress, windowsID, country, countryCode, verFrom, verTo, license_type, licenceStatus, guid.ToString());
            validTo = DateTime.Today.AddYears(1);
        }

        #region Getters
        public string Title1 { get { return title; } }
        public string Title2 { get { return title2; } }
        public string Title3 { get { return title3; } }
        /// <summary>
        /// Joins the three titles with spaces and collapses double spaces. For "A", "" and "" the
        /// join gives "A" plus two spaces, which becomes "A" plus one space, so a trailing space
        /// can remain.
        /// </summary>
        public string TitleComplete { get { return (title + " " + title2 + " " + title3).Replace("  ", " "); } }
        public string Address { get { return address; } }
        public string Post { get { return post; } }
        public string Country { get { return country; } }
        public string CountryCode { get { return countryCode; } }
        public string TaxInfo { get { return taxInfo; } }
        public string AddInfo { get { return addInfo; } }
        public string SerialNumber { get { return serialNumber; } }
        public bool TaxPayer { get { return taxPayer; } }
        public string ProcID { get { return procID; } }
        public string MacAddress { get { return macAddress; } }
        public string WindowsID { get { return windowsID; } }

        public Version VersionFrom { get { return verFrom; } }
        public Version VersionTo { get { return verTo; } }
        public DateTime ValidTo {  get { return validTo; } }
        public int LicenceType { get { return licenceType; } }
        public int LicenceStatus { get { return licenceStatus; } }
        public int LicenceVersion { get { return licVersion; } }
        public string Gid { get { return guid; } }

        public int RawFeat { get { return features;  } }

        /// <summary>
        /// Example: features 5 (binary 101) gives RFID true, HiredFlag false and LicenseEdit true.
        /// </summary>
        public bool RFID { get { return (features & 1) == 1; } }
        public bool HiredFlag { get { return (features & 2) == 2; } }
        /// <summary>
        /// Requires both the hired bit and a current time earlier than one day after hiredMaxUsage.
        /// </summary>
        public bool Hired { get { return HiredFlag && (DateTime.Now < hiredMaxUsage.AddDays(1)); } }
        public string HiredValidTo { get { return hiredMaxUsage.ToString("yyyyMMdd"); } }

        public bool LicenseEdit { get { return (features & 4) == 4; } }
        /// <summary>
        /// Returned as 1 or 0 rather than a bool, from bit value 8.
        /// </summary>
        public int TaxBillConfirm { get { return (features & 8) == 8 ? 1 : 0; } }
        
        /// <summary>
        /// For Slovenian records the tax text is upper-cased and every "SI" pair and space is
        /// removed, so "si 12345678" becomes "12345678". The result is computed on the first read,
        /// and the cached value is returned on every later read.
        /// </summary>
        public string TaxNumber { get {
                if (taxNumber == null)
                {
                    if (CountryCode == "SI")
                        taxNumber = TaxInfo.ToUpper().Replace("SI", "").Replace(" ", "").Trim();
                    else
                        taxNumber = TaxInfo;
                }
                return taxNumber;
            } }

        /// <summary>
        /// Recognises the placeholder tax number that SetLicInfoDemo and the License constructor
        /// assign.
        /// </summary>
        public bool Demo { get { return TaxInfo == "SI00000000"; } }
        /// <summary>
        /// A demo record never counts as free, whatever its type or status.
        /// </summary>
        public bool Free { get { return (LicenceType == LicenceTypeConst.Free || LicenceStatus == LicenceStatusConst.OnHold) && !Demo; } }
        public bool NeedsReactivation { get { return (LicenceStatus == LicenceStatusConst.Waiting || LicenceVersion <= 2) && !Demo; } }
        /// <summary>
        /// True when set manually or when validTo is before today; a validTo of today itself still
        /// counts as valid.
        /// </summary>
        public bool Expired { get { return expired || validTo < DateTime.Today; } set { expired = value; } }
        #endregion

        public byte[] GetSHA1()
        {
            // ASCII encoding turns any non-ASCII character, such as Slovenian letters in a name,
            // into '?', so names that differ only in those letters give the same hash.
            byte[] bytes = new ASCIIEncoding().GetBytes(TitleComplete + Address + Post + TaxInfo);
            var sha1 = new SHA1CryptoServiceProvider();
            return sha1.ComputeHash(bytes);
        }

        public string GetCode()
        {
            // Base64 of the 20-byte SHA-1 digest is always 28 characters. License compares it with
            // the whole licence file text, so any extra whitespace or line break in the file makes
            // the two differ.
            return Convert.ToBase64String(GetSHA1());
        }

        /// <summary>
        /// Values for LicenceType; the demo record built by License uses 1 (Standard).
        /// </summary>
        public class LicenceTypeConst
        {
            public const int Free = 0;
            public const int Standard = 1;
            public const int Ultimate = 2;
        }

        /// <summary>
        /// Values for LicenceStatus. Rejected blocks acceptance in License, OnHold makes a non-demo
        /// record Free, and Waiting makes it need reactivation.
        /// </summary>
        public class LicenceStatusConst
        {
            public const int Waiting = 0;
            public const int OK = 1;
            public const int Rejected = 2;
            public const int OnHold = 3;
        }
    }
}
