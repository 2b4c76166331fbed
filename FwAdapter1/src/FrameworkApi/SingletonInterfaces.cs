/*
 * Declares the framework's long-lived services that IFwSingletons groups and Api.Singletons
 * forwards to: connections, run control, settings, the expression evaluator, config, app
 * information and the hardware profile. Connections come out as SiclWrapper, whose RealSicl is the
 * IFwSiclAdapter that steps act on.
 */
using System;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FrameworkApi
{
    public interface IFwIoManager
    {
        /// <summary>
        /// Scope and GetConnection both return a SiclWrapper, whose constructor rejects null, so
        /// any wrapper that is returned holds a non-null RealSicl.
        /// </summary>
        SiclWrapper Scope { get; }

        SiclWrapper GetConnection(string name);
    }

    public interface IFwRunManager
    {
        void Sleep(int milliseconds);

        /// <summary>
        /// TestStepProgress is settable as well as readable, unlike UserStopped, which callers can
        /// only read.
        /// </summary>
        double TestStepProgress { get; set; }

        bool UserStopped { get; }
    }

    public interface IFwSettings
    {
        string ApplicationDataDir { get; }

        string ApplicationDataUdaDir { get; }

        string ApplicationDataAppDir { get; }

        string ProgramFilesAppDir { get; }

        string UserDefinedAddInConfigFileName { get; }

        string UserDefinedSubDir { get; }

        bool SetSetting(string settingName, string newVal);

        string GetSetting(string variableName);

        bool HasInternalStringVar(string variableName);

        void RemoveInternalStringVar(string variableName);
    }

    public interface IFwEvaluator
    {
        double Evaluate(string str);

        double GetVar(string var);

        bool IsVarDefined(string var);

        string SubstituteVars(string input);

        /// <summary>
        /// Two overloads: a string argument selects the first and a double the second, chosen by
        /// the argument's static type.
        /// </summary>
        void SetVar(string var, string val);

        void SetVar(string var, double val);

        void RemoveVar(string var);
    }

    public interface IFwConfig
    {
        bool SetVariable(string var, string value);

        string GetVariable(string var);

        void LoadDynamicConfigs_RequiresFsl17(string fullPath);

        void WriteTaggedConfigsToFie_RequiresFsl17(string tag, string fullPath);
    }

    public interface IFwAppInfo
    {
        string ApplicationName { get; set; }

        Version ApplicationVersion { get; set; }

        Version UdaAddInUserDefinedVersion { get; set; }

        string UdaAddInName { get; set; }

        void ClearScopeCompatibilityInfo_RequiresFsl14();

        void ClearScopeCompatibilityInfoAddIn_RequiresFsl14();

        void AddScopeCompatibilityInfo_RequiresFsl14(int frameVersion, Version minimumVersion);

        void AddScopeCompatibilityInfoAddIn_RequiresFsl14(int frameVersion, Version minimumVersion);
    }

    public interface IFwHardwareProfile
    {
        string PrimaryInstrumentNickname { get; }

        bool UseStandardErrorQuery { get; }

        string FullErrorQuery { get; }

        Version AskForDataBrowseFeatureMinFsl { get; }

        bool IsScopeApplicationRunningLocally();

        Version GetHostAppMaxSupportedFsl();

        string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter);

        string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter);

        string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter);

        bool IsLocalHostAScope();

        bool IsLocalHostADcaScope();

        bool IsLocalHostAnInfiniiumRealTimeScope();

        bool IsSiclAddressLocal(string siclAddress);

        /// <summary>
        /// Both return ScopeVersionContainer, whose VersionInfo is empty rather than null when the
        /// framework cannot tell, since its constructors turn null into empty.
        /// </summary>
        ScopeVersionContainer GetMinimumScopeVersionInfoForFeature_RequiresFsl15(string featureName);

        ScopeVersionContainer GetVersionInfoOfScope_RequiresFsl15(string siclAddress);

        void SetHardwareProfile(string profile);

        /// <summary>
        /// errorMessage is an out parameter, so it is always assigned when the call returns
        /// normally, whatever the bool result.
        /// </summary>
        bool DetermineProfileCompatibility_RequiresFsl14(IFwSiclAdapter siclAdapter, out string errorMessage);
    }
}
