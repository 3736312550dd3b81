/*
 * Asks the remote licence service which versions exist for an installed copy and copies the reply
 * into a plain Result, returning null on any failure.
 */
using System;
using LanbeNo.PriviTorActivation;

namespace LanbeNo
{
    public class Check
    {
        public Result Do(string currentVersion, string serialNumber, string licGuid, int licVer, int appType)
        {
            try
            {
                var service = new SimpleLicence();
                service.Url = "http://update-server.example/Activation/SimpleLicence.svc";
                service.Timeout = 5000;
                // True flags make licVer and appType be sent; a nil reply leaves res null, so the
                // next line throws and Do returns null.
                var res = service.CheckForUpdates(currentVersion, serialNumber, licGuid, licVer, true, appType, true);
                return new Result() { Error = res.Error, Success = res.Success, Versions = res.Versions };
            }
            catch (Exception)
            {

            }
            return null;
        }
    }

    public class Result
    {
        public string Error { get; set; }
        public bool Success { get; set; }
        public string[] Versions { get; set; }
    }
}
