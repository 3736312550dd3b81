/*
 * Decides at start-up which licence the program runs with. InitLicense first swaps in a newly
 * delivered licence assembly and licence file if such a pair is waiting. It then loads the licence
 * assembly by reflection, asks it to validate itself and copies its Current record into a LicInfo.
 * That copy stays as the static Current only if five checks pass: the licence file text equals its
 * GetCode, the running program's version lies inside its range, its status is not Rejected, it
 * names the expected application, and the signing certificate subject contains a fixed text. Each
 * failed check installs the demo record built by the constructor instead, and InitLicense finally
 * ties an accepted licence to this machine's processor ID.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Obderen.Contracts;

namespace Obderen.Business
{
    public class License
    {
        /// <summary>
        /// Static, so the licence chosen by one instance is what every caller sees through Current.
        /// It stays null until a licence has been copied or the demo record installed.
        /// </summary>
        private static LicInfo currentLicense;
        /// <summary>
        /// Per-instance fallback record, built in the constructor and assigned to currentLicense
        /// whenever a check fails.
        /// </summary>
        private LicInfo demoLicense;

        static public LicInfo Current { get { return currentLicense; } }

        public bool InitLicense(IApplicationSSSettings appSettings)
        {
            // Runs before loading, so a freshly delivered licence pair is the one that gets
            // checked.
            UpdateLicenceFile();

            if (GetCurrentLicense(appSettings))
            {
                // A licence with all three hardware fields empty is bound to no machine and passes
                // on any computer. Otherwise the stored processor ID must equal the one WMI
                // reports here. The MAC address and Windows ID are only tested for being empty.
                if (currentLicense.ProcID == LicenseHelper.GetProcessorID() || (currentLicense.ProcID == "" && currentLicense.MacAddress == "" && currentLicense.WindowsID == ""))
                {
                    return true;
                }
                else
                {
                    // currentLicense still holds the loaded licence at this point; only the return
                    // value signals demo mode.
                    return false; // Demo mode
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Swaps in the pending "1" files. The active pair is moved to the "2" names, the pending
        /// pair takes the active names, and the moved-aside pair is deleted. Old "2" files are
        /// removed first because File.Move fails when the target exists. Any exception stops the
        /// sequence at that step and is ignored.
        /// </summary>
        void UpdateLicenceFile()
        {
            // nova licenca, freeware verzija
            if (File.Exists("Litoolsce1.dll") && File.Exists("obsaren1.lic"))
            {
                try
                {
                    if (File.Exists("Litoolsce2.dll"))
                    {
                        File.Delete("Litoolsce2.dll");
                    }
                    if (File.Exists("obsaren2.lic"))
                    {
                        File.Delete("obsaren2.lic");
                    }
                    File.Move("Litoolsce.dll", "Litoolsce2.dll");
                    File.Move("obsaren.lic", "obsaren2.lic");
                    File.Move("Litoolsce1.dll", "Litoolsce.dll");
                    File.Move("obsaren1.lic", "obsaren.lic");
                    File.Delete("Litoolsce2.dll");
                    File.Delete("obsaren2.lic");
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns true only when the loaded licence passes every check below. Reflection finds
        /// types and members by name, so a missing type, InitLicense method or Current property
        /// leads to the demo record.
        /// </summary>
        bool GetCurrentLicense(IApplicationSSSettings appSettings)
        {
            string licCode = "";
            if (File.Exists("Litoolsce.dll"))
            {
                var fileinfo = new FileInfo("Litoolsce.dll");

                // Assembly.LoadFile needs an absolute path, hence the FileInfo full name.
                var asm = Assembly.LoadFile(fileinfo.FullName);
                var cls = asm.GetType("Litoolsce.Licence");
                if (cls != null)
                {
                    var licence = Activator.CreateInstance(cls);
                    var initLicenceMethod = cls.GetMethod("InitLicense");
                    if (initLicenceMethod != null)
                    {
                        // The licence assembly's own InitLicense is called with no arguments, and
                        // a false result leads to the demo record.
                        var isValid = (bool)initLicenceMethod.Invoke(licence, new object[] { });
                        if (isValid)
                        {
                            var currentProperty = cls.GetProperty("Current");
                            if (currentProperty != null)
                            {
                                var currentObject = currentProperty.GetValue(licence, null);
                                var currentType = currentObject.GetType();

                                int licenceVersion = 1;
                                // The licence format version comes from what the object exposes. A
                                // LicenceVersion property gives the number directly, a
                                // HiredValidTo property without it means version 2, and neither
                                // means version 1.
                                if (currentType.GetProperties().FirstOrDefault(pp => pp.Name == "LicenceVersion") != null) // freeware
                                    licenceVersion = (int)currentType.GetProperty("LicenceVersion").GetValue(currentObject, null);
                                else if (currentType.GetProperties().FirstOrDefault(pp => pp.Name == "HiredValidTo") != null) //v2
                                    licenceVersion = 2;

                                string application = "";
                                // Only versions 3 to 5 are copied into a LicInfo; other versions
                                // leave currentLicense as it was.
                                if (licenceVersion >= 3 && licenceVersion <= 5)
                                {
                                    // standard or advanced version
                                    DateTime validTo = DateTime.Today.AddDays(1);
                                    // Without a ValidTo property, validity defaults to tomorrow,
                                    // so such a licence is not reported as expired today.
                                    if (currentType.GetProperties().Any(x => x.Name == "ValidTo"))
                                    {
                                        validTo = (DateTime)currentType.GetProperty("ValidTo").GetValue(currentObject, null);
                                    }
                                    // Each value is read by property name and cast. A missing
                                    // property or a value of another type throws, and the
                                    // exception leaves this method.
                                    currentLicense = new LicInfo(
                                      (string)currentType.GetProperty("Title1").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Title2").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Title3").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Address").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Post").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("TaxInfo").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("AddInfo").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("SerialNumber").GetValue(currentObject, null),
                                      (bool)currentType.GetProperty("TaxPayer").GetValue(currentObject, null),
                                      (int)currentType.GetProperty("RawFeat").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("HiredValidTo").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("ProcID").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("MacAddress").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("WindowsID").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Country").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("CountryCode").GetValue(currentObject, null),
                                      (Version)currentType.GetProperty("VersionFrom").GetValue(currentObject, null),
                                      (Version)currentType.GetProperty("VersionTo").GetValue(currentObject, null),
                                      (int)currentType.GetProperty("LicenceType").GetValue(currentObject, null),
                                      (int)currentType.GetProperty("LicenceStatus").GetValue(currentObject, null),
                                      (string)currentType.GetProperty("Gid").GetValue(currentObject, null),
                                      licenceVersion,
                                      validTo
                                    );

                                    // Application stays empty when the property is absent, which
                                    // then fails the application name test.
                                    if (currentType.GetProperties().Any(x => x.Name == "Application"))
                                        application = (string)currentType.GetProperty("Application").GetValue(currentObject, null);
                                }

                                try
                                {
                                    // A missing or unreadable licence file leaves licCode empty,
                                    // which cannot equal a 28-character code.
                                    licCode = File.ReadAllText("obsaren.lic");
                                }
                                catch (Exception)
                                {
                                }
                                // The loaded serial number is appended in brackets to the demo
                                // serial, so it stays visible if the demo record ends up in use.
                                demoLicense.AddToSerial("(" + currentLicense.SerialNumber + ")");

                                // All three must hold: the file text equals the SHA-1 code of the
                                // loaded names and tax text, the entry assembly version lies
                                // inclusively between VersionFrom and VersionTo, and the status is
                                // not Rejected.
                                if (licCode == currentLicense.GetCode() &&
                                  (Assembly.GetEntryAssembly().GetName().Version >= currentLicense.VersionFrom && Assembly.GetEntryAssembly().GetName().Version <= currentLicense.VersionTo) &&
                                  currentLicense.LicenceStatus != LicInfo.LicenceStatusConst.Rejected)
                                {

                                    // Preverjamo ali je aplikacija podpisana s strani nas
                                    if (application.ToLower() != "obderen")
                                    {
                                        // The application name is compared in lower case with a
                                        // fixed lower-case name.
                                        currentLicense = demoLicense;
                                        return false;
                                    }
                                    // Reads the first module's Authenticode signer certificate,
                                    // which is null when the module carries no signature; in that
                                    // case the file itself is read below.
                                    X509Certificate cert = asm.GetModules().First().GetSignerCertificate();
                                    if (cert != null)
                                    {
                                        // The subject, in lower case, must contain a fixed text;
                                        // any other signer leads to the demo record.
                                        if (cert.Subject.ToLower().Contains("obsaren"))
                                        {
                                            // Licenca aktivacija naslednja
                                            return true;
                                        }
                                        else
                                        {
                                            currentLicense = demoLicense;
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // Reads the signer certificate directly from the file on
                                        // disk and applies the same subject test.
                                        cert = X509Certificate.CreateFromSignedFile(fileinfo.FullName);
                                        if (cert.Subject.ToLower().Contains("obsaren"))
                                        {
                                            // Licenca aktivacija naslednja
                                            return true;
                                        }
                                        else
                                        {
                                            currentLicense = demoLicense;
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            try
            {
                // Reached whenever the checks above did not return. Whatever the read gives, both
                // outcomes install the demo record and return false.
                licCode = File.ReadAllText("obsaren.lic");
            }
            catch (Exception) { currentLicense = demoLicense; return false; }

            currentLicense = demoLicense;
            return false;
        }

        /// <summary>
        /// Builds the demo record every instance falls back to. It has a placeholder name, address
        /// and tax number, the RFID feature only, "0" for each hardware ID, the full version range,
        /// Standard type and OK status.
        /// </summary>
        public License()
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
            var license_type = 1;
            var licenceStatus = 1;
            var guid = Guid.Empty;
            // Built with licence version 4 and a validTo one month after construction, so Expired
            // stays false for that month.
            demoLicense = new LicInfo(title, title2, title3, address, post, taxInfo, addInfo, serialNumber, taxPayer, features, procID, macAddress, windowsID, country, countryCode, verFrom, verTo, license_type, licenceStatus, guid.ToString(), 4, DateTime.Now.AddMonths(1));
        }
    }
}
