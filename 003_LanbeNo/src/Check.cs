using System;
using System.Security.Cryptography;
using System.Web.Services;
using System.Xml.Serialization;
using LanbeNo.PriviTorActivation;

namespace LanbeNo
{
    public class Check
    {
        public Result Do(string currentVersion, string serialNumer, string licGuid, int licVer, int appType)
        {
            try
            {
                var workWS = new SimpleLicence();
                workWS.Url = "http://update-server.example/Activation/SimpleLicence.svc";
                workWS.Timeout = 5000;
                var res = workWS.CheckForUpdates(currentVersion, serialNumer, licGuid, licVer, true, appType, true);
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
