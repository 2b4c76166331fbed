/*
 * Low-level API command that takes a comma-separated list of integer test IDs and asks the
 * framework's test list to hide them. The constructor parses and validates the line, and Do runs
 * later through the base DoCommand. The command refers to no variables, configs or connections, so
 * the reference checks return false and the rename hooks do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using AgilentATE.Framework;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
  public class HideTestsCommand : LowLevelApiCommand
  {
    public HideTestsCommand(string commandLine)
      : base(commandLine, false)
    {
      // Keeps a parse error recorded by the base constructor instead of replacing it with the
      // usage message below.
      if (!string.IsNullOrEmpty(InvalidReason))
      {
        return;
      }

      if (NumParameters < 1)
      {
        InvalidReason = "HideTests requires one argument: comma-separted list of test IDs.\r\n" +
                                 "Example: HideTests 100,101";
        return;
      }
    }

    /// <summary>
    /// Matches the bare name, or the name followed by a space, so "HideTestsX" does not match, and
    /// the check is case-sensitive.
    /// </summary>
    internal static bool Is(string commandLine)
    {
      return commandLine.Equals("HideTests") || commandLine.StartsWith("HideTests ");
    }

    protected override string Do()
    {
      string ids = GetParameter(1);
      // The Select is lazy, so int.Parse runs when the list is built below. For example, "100,101"
      // gives 100 and 101, while an empty piece as in "100,,101", or a non-number, throws
      // FormatException.
      string[] idParts = ids.Split(',');
      IEnumerable<int> intIds = idParts.Select((id) => int.Parse(id));

      FW.Tests.HideTests(new List<int>(intIds));

      return string.Empty;
    }

    internal override bool ReferencesInternalVariable(string variableName)
    {
      return false;
    }

    internal override bool ReferencesConfig(string configName)
    {
      return false;
    }

    internal override bool ReferencesConnection(string connectionName)
    {
      return false;
    }

    internal override void ChangeInternalVariableReference(string currentName, string newName)
    {
    }

    internal override void ChangeConfigReference(string currentName, string newName)
    {
    }

    internal override void ChangeConnectionReference(string currentName, string newName)
    {
    }
  }
}
