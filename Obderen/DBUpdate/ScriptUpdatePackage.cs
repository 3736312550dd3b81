/*
 * Carries one upgrade step: version text, a sequence number, SQL statements and a message flag,
 * all fixed at construction.
 */
using System;

namespace Obderen.DBUpdate
{
  public class ScriptUpdatePackage
  {
    public string VersionStr { get; private set; }

    public Version Version => new Version(VersionStr);

    public int Sequence { get; private set; }

    public string[] Statements { get; private set; }

    public int ShowMsg { get; private set; }

    private ScriptUpdatePackage()
    {
    }

    public ScriptUpdatePackage(string version, int sequence, string[] statements, int showMsg = 0)
    {
      VersionStr = version;
      Sequence = sequence;
      Statements = statements;
      ShowMsg = showMsg;
    }
  }
}
