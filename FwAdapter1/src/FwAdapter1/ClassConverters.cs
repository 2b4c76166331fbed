/*
 * Converts between adapter-layer types and framework types in both directions. ToUdaType overloads
 * hand a framework object to a new adapter. ToFwType overloads either build a new framework object
 * from the adapter's current property values or unwrap the framework object the adapter holds,
 * throwing ArgumentException when that object is missing or of the wrong type. The class keeps no
 * state; only the AskForData conversion consults the host application, to decide whether the
 * browse settings are copied.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Agilent.Infiniium.AppFW.Remote;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.FwAdapter1.Singletons;
using AgtAppUtilClass;
using TestStepLib;
using FileTransferDirection = Agilent.N5467A.FrameworkApi.Framework.FileTransferDirection;
using FwFileTransferDirection = AgtAppUtilClass.Sicl.FileTransferDirection;

namespace Agilent.N5467A.FwAdapter1
{
    /// <summary>
    /// Provides methods that convert between an adapter layer type and an actual framework type
    /// </summary>
    public static class ClassConverters
    {
   
        /// <summary>
        /// Passes the original args to the adapter constructor, then copies every message property
        /// onto the new adapter through its setters.
        /// </summary>
        public static MessageEventArgsAdapter ToUdaType(this MessageEventArgs args)
        {
            
            return new MessageEventArgsAdapter(args)
                       {
                           Buttons = args.Buttons,
                           Caption = args.Caption,
                           DefaultButton = args.DefaultButton,
                           Icon = args.Icon,
                           Message = args.Message,
                           SuppressionResponse = args.SuppressionResponse,
                           Wrap = args.Wrap    
                       };
        }

        /// <summary>
        /// Builds a new MessageEventArgs from the adapter's current values instead of unwrapping
        /// it, so edits made through the adapter appear in the result.
        /// </summary>
        public static MessageEventArgs ToFwType(this IFwMessageEventArgsAdapter argsAdapter)
        {
            return new MessageEventArgs
                       {
                           Buttons = argsAdapter.Buttons, 
                           Caption = argsAdapter.Caption,
                           DefaultButton = argsAdapter.DefaultButton,
                           Icon = argsAdapter.Icon,
                           Message = argsAdapter.Message,
                           SuppressionResponse = argsAdapter.SuppressionResponse,
                           Wrap = argsAdapter.Wrap   
                       };
        }


        /// <summary>
        /// Unlike the message overloads, this is not an extension method; only caption, initial
        /// data and message are copied.
        /// </summary>
        public static AskForDataArgsAdapter ToUdaType(AskForDataArgs args)
        {
            return new AskForDataArgsAdapter(args)
                       {
                           Caption = args.Caption,
                           InitialData = args.InitialData,
                           Message = args.Message,
                       };
        }

       
        /// <summary>
        /// Browse settings are copied only when the host application supports them; otherwise
        /// BrowseEnabled and BrowseFileType keep the values a new AskForDataArgs starts with.
        /// </summary>
        public static AskForDataArgs ToFwType(IFwAskForDataArgsAdapter args)
        {
            var result = new AskForDataArgs()
                             {
                                 Caption = args.Caption,
                                 InitialData = args.InitialData,
                                 Message = args.Message,
                             };

            var maxSupportedFsl = HardwareProfile.GetHostAppMaxSupportedFsl();
            // The browse feature needs a host FSL of at least AskForDataBrowseFeatureMinFsl; an
            // older host gets the three basic fields only.
            if (maxSupportedFsl >= HardwareProfile.AskForDataBrowseFeatureMinFsl)
            {
                new BrowseFileTypeSetter().Execute(args, ref result);
            }
            return result;
        }

     
     

        /// <summary>
        /// Wraps the connection without copying any of its values.
        /// </summary>
        public static SiclAdapter ToUdaType(Sicl io)
        {
            return new SiclAdapter(io);
        }

        public static Sicl ToFwType(IFwSiclAdapter io)
        {
            // A null FwObject and a FwObject that is not a Sicl both give null here, so both end
            // in the ArgumentException below.
            var result = io.FwObject as Sicl;
            if (result == null)
                throw new ArgumentException("Unable to retrieve io from connection");

            return result;
        }


        /// <summary>
        /// Read maps to FwToApp and Write to AppToFw; any other value, such as an out-of-range cast
        /// integer, throws.
        /// </summary>
        public static FwFileTransferDirection ToFwType(FileTransferDirection direction)
        {
            switch (direction)
            {
                case FileTransferDirection.Read:
                    return FwFileTransferDirection.FwToApp;
                case FileTransferDirection.Write:
                    return FwFileTransferDirection.AppToFw;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }


        public static TestStepLib.Evaluator ToFwType(IFwEvaluator fwEvaluator)
        {
            // Only the concrete EvaluatorAdapter is accepted; a null argument or any other
            // IFwEvaluator implementation fails this cast and throws.
            var adapter = fwEvaluator as EvaluatorAdapter;
            if (adapter == null)
                throw new ArgumentException("Failed to access EvaluatorAdapter");

            var result = adapter.FwObject as TestStepLib.Evaluator;
            if (result == null)
                throw new ArgumentException("Failed to access Evaluator");

            return result;
        }

        /// <summary>
        /// Extension method that copies each device field by value; ConnectionMethod is translated
        /// through EnumConverters rather than assigned directly.
        /// </summary>
        public static SiclDevice ToFwType(this IFwSiclDeviceAdapter fwSiclDeviceAdapter)
        {
            return new SiclDevice
                                   {
                                       Address = fwSiclDeviceAdapter.Address,
                                       DeviceName = fwSiclDeviceAdapter.DeviceName,
                                       FormattedAddress = fwSiclDeviceAdapter.FormattedAddress,
                                       FullErrorQuery = fwSiclDeviceAdapter.FullErrorQuery,
                                       DetermineErrorNumerically = fwSiclDeviceAdapter.DetermineErrorNumerically,
                                       NoErrString = fwSiclDeviceAdapter.NoErrString,
                                       ConnectionMethod = EnumConverters.ToFwType(fwSiclDeviceAdapter.ConnectionMethod),
                                   };
        }


        public static TestStepLib.Choice ToFwType(IFwChoiceAdapter fwChoiceAdapter)
        {
            return new TestStepLib.Choice()
                {
                    Name = fwChoiceAdapter.Name,
                    Value = fwChoiceAdapter.Value,
                };
        }

        /// <summary>
        /// A null adapter yields null rather than throwing; each choice is copied into a new
        /// Choice, and an empty Choices list gives an empty array.
        /// </summary>
        public static OneOfNCombo ToFwType(IFwOneOfNComboAdapter fwOneOfNComboAdapter)
        {
            if (fwOneOfNComboAdapter == null)
            {
                return null;
            }
            // The query is deferred and runs only when ToArray is called in the initializer below;
            // a null Choices throws ArgumentNullException at that point.
            var fwChoices = from c in fwOneOfNComboAdapter.Choices
                            select new TestStepLib.Choice() { Name = c.Name, Value = c.Value };
            return new OneOfNCombo()
                             {
                                 LabelString = fwOneOfNComboAdapter.LabelString,
                                 Choices = fwChoices.ToArray(),
                                 CanEdit = fwOneOfNComboAdapter.CanEdit,
                             };
        }


        /// <summary>
        /// Holds the browse-property copy that ToFwType for AskForData runs after its FSL check; it
        /// sets BrowseEnabled and BrowseFileType on the result.
        /// </summary>
        private class BrowseFileTypeSetter
        {
            internal void Execute(IFwAskForDataArgsAdapter args, ref AskForDataArgs result)
            {
                result.BrowseEnabled = args.BrowseEnabled;
                result.BrowseFileType = args.BrowseFileType;
            }
        }

    }
}
