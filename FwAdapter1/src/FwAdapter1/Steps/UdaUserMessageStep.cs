/*
 * Runs a test step that talks to the user in one of three ways: a plain message (Tell), a button
 * decision (Ask) whose answer is saved as a setting, or a data prompt whose answer is written to a
 * config variable, an evaluator variable or a setting, depending on the chosen variable type. The
 * string properties are parsed into typed fields when they are set, for example by
 * Utils.SetPropertiesFromXmlImplementation in the XML constructor. ImplementPerformStep resolves
 * the config choice list when needed and calls Execute, which substitutes variables into Message
 * and dispatches to the private handlers. HandleAskForData reuses the data prompt for callers that
 * want the value back without any variable being written.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.FwAdapter1.Forms;
using Agilent.N5467A.GeneratedAppCore;
using AgtAppUtilClass.Utilities;
using TestStepLib;
using TestStepLib.Steps;
using Framework = Agilent.N5467A.FrameworkApi.Framework;
using EMsgType = Agilent.N5467A.FrameworkApi.Framework.EMsgType;
using VariableType = Agilent.N5467A.GeneratedAppCore.VariableType;
using UserMsg = AgtAppUtilClass.UserMsg;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// The public string properties round-trip through ToString on typed fields; their setters
    /// parse the text and throw on anything the parser rejects.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class UdaUserMessageStep : TestStep, IUdaUserMessageStep
    {
        #region instance data

        /// <summary>
        /// When both mAsk and mAskForData are true, Execute takes the Ask path and the data prompt
        /// is never shown.
        /// </summary>
        private bool mAsk;
        private bool mAskForData;
        private VariableType mAskForDataVariableType;
        private MessageBoxButtons mButtons;
        private AskForDataValidation mDataValidation;
        private MessageBoxDefaultButton mDefaultButton;
        private EMsgType mMessageType;
        /// <summary>
        /// Handed to the Ask call as its SuppressionResponse; it plays no part in the Tell or data
        /// paths.
        /// </summary>
        private DialogResult mAskSuppressionResponse;

        #endregion

        #region ctor

        public UdaUserMessageStep()
        {
        }

        public UdaUserMessageStep(IXPathNavigable xmlImplementation)
        {
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        #endregion

        #region properties

        public string Ask
        {
            get { return mAsk.ToString(); }
            // bool.Parse accepts True or False in any letter case, ignoring surrounding white
            // space, and throws on anything else.
            set { mAsk = bool.Parse(value); }
        }

        public string AskForData
        {
            get { return mAskForData.ToString(); }
            set { mAskForData = bool.Parse(value); }
        }

        public string AskForDataSuppressionValue { get; set; }

        /// <summary>
        /// Read only while remote suppression is active, where it decides whether
        /// AskForDataSuppressionValue becomes the result or the output variable is left unwritten.
        /// </summary>
        private bool mAskForDataSuppressionValueEnabled;
        public string AskForDataSuppressionValueEnabled
        {
            get { return mAskForDataSuppressionValueEnabled.ToString(); }
            set { mAskForDataSuppressionValueEnabled = bool.Parse(value); }
        }

        public string AskVariableName { get; set; }

        public string AskForDataVariableName { get; set; }

        public string AskForDataVariableType
        {
            get { return mAskForDataVariableType.ToString(); }
            // Unlike the Buttons and MessageType setters, this Enum.Parse call is case-sensitive,
            // so the text must match a VariableType member name exactly.
            set { mAskForDataVariableType = (VariableType)Enum.Parse(typeof(VariableType), value); }
        }

        public string AskSuppressionResponse
        {
            get { return mAskSuppressionResponse.ToString(); }
            // Parsed without regard to case, so "ok" and "OK" both give DialogResult.OK.
            set { mAskSuppressionResponse = (DialogResult)Enum.Parse(typeof(DialogResult), value, true); }
        }

        public string Buttons
        {
            get { return mButtons.ToString(); }
            set { mButtons = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), value, true); }
        }

        public string DataValidation
        {
            get { return mDataValidation.ToString(); }
            // Also case-sensitive; the value is consulted only for the Double variable type, and
            // only when a dialog is shown.
            set { mDataValidation = (Framework.AskForDataValidation)Enum.Parse(typeof(Framework.AskForDataValidation), value); }
        }

        public string DefaultButtonName
        {
            get { return mDefaultButton.ToString(); }
            set
            {
                // Each name from ParseMessageBoxButtonNames(Buttons) is numbered from 1, and the
                // name that matches has its number turned into Button1, Button2 and so on through
                // GetDefaultButton. Because the setter reads Buttons, Buttons must be set first.
                // With no match the previous default is kept, and with a repeated name the last
                // match wins. The getter returns the enum name, such as Button2, rather than the
                // button name the setter accepts.
                var buttonIndex = 1;
                foreach (var name in Api.StaticMethods.ParseMessageBoxButtonNames(Buttons))
                {
                    if (name == value)
                        mDefaultButton = GetDefaultButton(buttonIndex);
                    ++buttonIndex;
                }
            }
        }

        public string MessageType
        {
            get { return mMessageType.ToString(); }
            set { mMessageType = (EMsgType)Enum.Parse(typeof(EMsgType), value, true); }
        }

        public string Message { get; set; }

        /// <summary>
        /// Both browse settings are copied into the AskForDataArgsWrapper used by the Double,
        /// String and File prompts; the config choice dialog does not use them.
        /// </summary>
        public bool AskForDataBrowseEnabled { get; set; }
        public string AskForDataBrowseFileType { get; set; }

        #endregion


        /// <summary>
        /// Only the ConfigChoice type loads a choice list, so a null config reaches Execute for
        /// every other type. The result string is discarded and true is returned, while a
        /// UserCancelledTestException from a cancelled choice dialog passes out to the caller.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            OneOfNCombo dataOutputConfig = null;
            if (mAskForDataVariableType == VariableType.ConfigChoice)
                dataOutputConfig = UserConfigs.GetInstance().GetConfig(AskForDataVariableName);

            // AgtAppUtilClass.Utils.ParentDialog becomes the owner of the config choice dialog,
            // which is the only place the parent is used.
            Execute(AgtAppUtilClass.Utils.ParentDialog, dataOutputConfig);

            return true;
        }

        /// <summary>
        /// This overload converts the combo adapter and passes a null parent form.
        /// </summary>
        public string Execute(IFwOneOfNComboAdapter config)
        {
            return Execute(null, ClassConverters.ToFwType(config));
        }

        public string Execute(Form parent, TestStepLib.OneOfNCombo askForDataConfig)
        {
            string resultString;
            // Substitution runs on every call, so variables are read at execution time; an empty
            // result is replaced by a single space so the dialogs always receive non-empty text.
            var substitutedMessage = Api.Singletons.Evaluator.SubstituteVars(Message);
            if (string.IsNullOrEmpty(substitutedMessage))
                substitutedMessage = " ";
            // Precedence is Ask, then AskForData, then Tell; the data path is called with
            // setOutputVar set to true so that its answer is saved.
            if (mAsk)
                resultString = mHandleAsk(substitutedMessage);
            else if (mAskForData)
                resultString = mHandleAskForData(substitutedMessage, string.Empty, askForDataConfig, parent, true);
            else
                resultString = mHandleTell(substitutedMessage);
            return resultString;
        }

        private string mHandleTell(string substitutedMessage)
        {
            // No answer is collected, so the fixed string OK is returned.
            Api.StaticMethods.Tell(substitutedMessage, mMessageType);
            return DialogResult.OK.ToString();
        }

        private string mHandleAsk(string substitutedMessage)
        {
            var args = new MessageEventArgsWrapper
                {
                    Buttons = mButtons,
                    Caption = "Decision Required",
                    DefaultButton = mDefaultButton,
                    Message = substitutedMessage,
                    SuppressionResponse = mAskSuppressionResponse,
                };
            var result = Api.StaticMethods.Ask(args);
            // The chosen DialogResult name, such as "Yes", is saved under AskVariableName and also
            // returned to the caller.
            var dialogResult = result.ToString();
            Api.Singletons.Settings.SetSetting(AskVariableName, dialogResult);
            return dialogResult;
        }

        /// <summary>
        /// Shows the data prompt with an initial value but writes no variable, because setOutputVar
        /// is false. A cancelled config choice dialog is absorbed and yields an empty string, since
        /// the exception skips the assignment and dataResult keeps its initial value.
        /// </summary>
        public string HandleAskForData(
            string substitutedMessage,
            string data,
            IFwOneOfNComboAdapter askForDataConfig,
            IWin32Window parent)
        {
            var dataResult = string.Empty;
            try
            {
                dataResult = mHandleAskForData(substitutedMessage, data, ClassConverters.ToFwType(askForDataConfig), parent, false);
            }
            catch (UserCancelledTestException)
            {
            }
            return dataResult;
        }

        private string mHandleAskForData(
            string substitutedMessage,
            string data,
            OneOfNCombo askForDataConfig,
            IWin32Window parent,
            bool setOutputVar)
        {
            // Stays empty unless a dialog or the suppression value fills it.
            var dataResult = string.Empty;
            var args = new AskForDataArgsWrapper
                {
                    BrowseEnabled = AskForDataBrowseEnabled,
                    BrowseFileType = AskForDataBrowseFileType,
                    Caption = "Value Required",
                    Message = substitutedMessage,
                    InitialData = data,
                };

            // Under remote suppression of all messages or of simple messages, no branch below
            // shows a dialog. The step either answers with AskForDataSuppressionValue and still
            // writes its output variable, or writes nothing and returns an empty string.
            var toSuppress = UserMsg.RemoteSuppressAllMessages || UserMsg.RemoteSuppressSimpleMessages;
            if (toSuppress)
            {
                if (mAskForDataSuppressionValueEnabled)
                    dataResult = AskForDataSuppressionValue;
                else
                    setOutputVar = false;
            }

            // The variable type decides both how the answer is asked for and where it is stored: a
            // config variable, an evaluator variable, or a setting.
            switch (mAskForDataVariableType)
            {
                case VariableType.ConfigChoice:
                    if (!toSuppress)
                    {
                        // The choices are copied into a new list and data is passed in as the
                        // preselected choice value; askForDataConfig must be non-null on this path
                        // because its Choices and CanEdit are read.
                        using (var ucForm = new UserConfigComboDialog
                            {
                                Caption = "Select Config Choice",
                                Instructions = substitutedMessage,
                                Choices = new List<Choice>(askForDataConfig.Choices),
                                CanEdit = askForDataConfig.CanEdit,
                                StartPosition = FormStartPosition.CenterParent,
                                SelectedChoiceValue = data,
                            })
                        {
                            var ucFormResult = ucForm.ShowDialog(parent);
                            // Cancel ends the prompt through UserCancelledTestException, which
                            // Execute lets through and HandleAskForData swallows.
                            if (ucFormResult == DialogResult.Cancel)
                                throw new UserCancelledTestException();
                            dataResult = ucForm.SelectedChoiceValue;
                        }
                    }
                    if (setOutputVar)
                        Api.Singletons.Config.SetVariable(AskForDataVariableName, dataResult);
                    break;
                case VariableType.Double:
                    if (!toSuppress)
                        switch (mDataValidation)
                        {
                            case Framework.AskForDataValidation.Numbers:
                                dataResult = Api.StaticMethods.AskForDouble(args).ToString();
                                break;
                            case Framework.AskForDataValidation.Integer:
                                dataResult = Api.StaticMethods.AskForLong(args).ToString();
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    // A numeric answer is stored as an evaluator variable, whereas String and File
                    // answers go to settings.
                    if (setOutputVar)
                        Api.Singletons.Evaluator.SetVar(AskForDataVariableName, dataResult);
                    break;
                // String and File are handled the same way: free text through AskForData, saved as
                // a setting.
                case VariableType.String:
                    if (!toSuppress)
                    {
                        dataResult = Api.StaticMethods.AskForData(args);
                    }
                    if (setOutputVar)
                        Api.Singletons.Settings.SetSetting(AskForDataVariableName, dataResult);
                    break;
                case VariableType.File:
                    if (!toSuppress)
                    {
                        dataResult = Api.StaticMethods.AskForData(args);
                    }
                    if (setOutputVar)
                        Api.Singletons.Settings.SetSetting(AskForDataVariableName, dataResult);
                    break;
                // Any other variable type throws even under suppression, before anything is
                // written.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return dataResult;
        }

        /// <summary>
        /// Picks the MessageBoxDefaultButton member whose name ends with the index digits, so 2
        /// finds Button2; an index with no such member, such as 0, falls back to Button1.
        /// </summary>
        public static MessageBoxDefaultButton GetDefaultButton(int buttonIndex)
        {
            foreach (var item in Enum.GetValues(typeof(MessageBoxDefaultButton)))
            {
                if (((MessageBoxDefaultButton)item).ToString().EndsWith(buttonIndex.ToString()))
                {
                    return (MessageBoxDefaultButton)item;
                }
            }
            return MessageBoxDefaultButton.Button1;
        }
    }
}
