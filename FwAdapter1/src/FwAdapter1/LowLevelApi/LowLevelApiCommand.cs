/*
 * Abstract base for low-level API commands given as one line of text. The constructor parses the
 * line with ArslParser into a command name and a parameter list, and turns any parse exception
 * into InvalidReason instead of throwing. Subclasses add their own checks after base construction.
 * Callers then run the command through DoCommand, which refuses invalid commands and calls the
 * subclass's Do. The Reference and Change members let callers find and rename the variable, config
 * and connection names that a command uses.
 */
using System;
using System.Collections.Generic;
using AgtAppUtilClass;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
  public abstract class LowLevelApiCommand
  {
    private readonly bool mCanDebug;
    private readonly string mCommandLine;
    private readonly string mCommand;
    /// <summary>
    /// Starts empty, so NumParameters and GetParameter still work when parsing throws. On success
    /// it is replaced by the list the parser returns.
    /// </summary>
    private readonly List<string> mParameters = new List<string>();

    protected LowLevelApiCommand(string commandLine, bool canDebug)
    {
      mCommandLine = commandLine;
      mCanDebug = canDebug;

      try
      {
        ArslParser parser = new ArslParser();
        parser.Parse(commandLine);
        mCommand = parser.Command;
        mParameters = parser.Parameters;
      }
      catch (Exception ex)
      {
        // mCommand may stay null here, and Valid becomes false because the message is non-empty.
        InvalidReason = ex.Message;
      }
    }

    internal abstract bool ReferencesInternalVariable(string variableName);

    internal abstract bool ReferencesConfig(string variableName);

    internal abstract bool ReferencesConnection(string connectionName);

    internal abstract void ChangeInternalVariableReference(string currentName, string newName);

    internal abstract void ChangeConfigReference(string currentName, string newName);

    internal abstract void ChangeConnectionReference(string currentName, string newName);

    /// <summary>
    /// A null or an empty InvalidReason both count as valid.
    /// </summary>
    internal bool Valid
    {
      get
      {
        return string.IsNullOrEmpty(InvalidReason);
      }
    }

    protected string InvalidReason
    {
      get;
      set;
    }

    internal string CommandLine
    {
      get
      {
        return mCommandLine;
      }
    }

    public virtual bool IsConnectionChangeCommand
    {
      get
      {
        return false;
      }
    }

    internal string Command
    {
      get
      {
        return mCommand;
      }
    }

    protected int NumParameters
    {
      get
      {
        return mParameters.Count;
      }
    }

    internal string Validate()
    {
      return InvalidReason;
    }

    internal string DoCommand(bool debugRun)
    {
      if (!Valid)
      {
        throw new ArgumentException("Cannot execute step: " + CommandLine + "\nReason: " + InvalidReason);
      }
      // A command built with canDebug false is validated but not run during a debug run, and this
      // text is returned in place of a result.
      if (debugRun && !mCanDebug)
      {
        return "Valid command, but can only be executed inside a live application.";
      }

      return Do();
    }

    /// <summary>
    /// Uses one-based numbering. A number past the last parameter returns an empty string, for
    /// example GetParameter(3) with two parameters gives "". Zero or a negative number throws from
    /// the list index.
    /// </summary>
    internal string GetParameter(int oneBasedParameterNum)
    {
      if (mParameters.Count < oneBasedParameterNum)
      {
        return string.Empty;
      }

      return mParameters[oneBasedParameterNum - 1];
    }

    /// <summary>
    /// Unlike GetParameter, a number past the end throws here. The stored value is trimmed, a null
    /// newValue throws, and CommandLine keeps the original text.
    /// </summary>
    protected void ChangeParameter(int oneBasedParameterNum, string newValue)
    {
      if (mParameters.Count < oneBasedParameterNum)
      {
        throw new ArgumentException("Can't change parameter " + oneBasedParameterNum + "; LowLevelApi command " + Command +
                                    " only has " + mParameters.Count + " parameters.");
      }

      mParameters[oneBasedParameterNum - 1] = newValue.Trim();
    }

    protected abstract string Do();
  }
}
