/*
 * Translates enum values in both directions between two families of types. Each ToUdaType overload
 * maps a value from the AppFW, SiclDevice, FxNode or ComplianceLimits enum to the matching member
 * of the corresponding FrameworkApi.Framework enum, and each ToFwType overload maps back. The
 * pairs mirror each other, so converting with ToUdaType and then ToFwType returns the starting
 * value for every handled member. Any value not listed in a switch, such as an integer cast to the
 * enum, throws ArgumentOutOfRangeException naming the parameter instead of falling back to a
 * default.
 */
using System;
using Agilent.N5467A.FrameworkApi.Framework;
using MathExpr;
using TestStepLib.Steps;
using EMsgType = Agilent.Infiniium.AppFW.Basics.EMsgType;
using Framework = Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FwAdapter1
{
    /// <summary>
    /// Declared abstract with only static members, so it cannot be instantiated directly and serves
    /// purely as a holder for the conversions.
    /// </summary>
    public abstract class EnumConverters
    {
        /// <summary>
        /// The unqualified EMsgType here is the AppFW.Basics type from the using alias, while
        /// Framework.EMsgType is the FrameworkApi one; all five message kinds map across by name.
        /// </summary>
        public static Framework.EMsgType ToUdaType(EMsgType eMsgType)
        {
            switch (eMsgType)
            {
                case EMsgType.Info:
                    return Framework.EMsgType.Info;
                case EMsgType.Warning:
                    return Framework.EMsgType.Warning;
                case EMsgType.Error:
                    return Framework.EMsgType.Error;
                case EMsgType.KeyLog:
                    return Framework.EMsgType.KeyLog;
                case EMsgType.Prompt:
                    return Framework.EMsgType.Prompt;
                default:
                    throw new ArgumentOutOfRangeException("eMsgType");
            }
        }

        /// <summary>
        /// Inverse of the message-type ToUdaType above; a Framework.EMsgType outside the five
        /// handled members throws rather than being passed through unchanged.
        /// </summary>
        public static EMsgType ToFwType(Framework.EMsgType eMsgType)
        {
            switch (eMsgType)
            {
                case Framework.EMsgType.Info:
                    return EMsgType.Info;
                case Framework.EMsgType.Warning:
                    return EMsgType.Warning;
                case Framework.EMsgType.Error:
                    return EMsgType.Error;
                case Framework.EMsgType.KeyLog:
                    return EMsgType.KeyLog;
                case Framework.EMsgType.Prompt:
                    return EMsgType.Prompt;
                default:
                    throw new ArgumentOutOfRangeException("eMsgType");
            }
        }

        /// <summary>
        /// Only Unknown and Gpib are mapped; any other SiclDevice connection type value throws
        /// ArgumentOutOfRangeException instead of being turned into Unknown.
        /// </summary>
        public static Framework.ConnectionType ToUdaType(AgtAppUtilClass.SiclDevice.ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case AgtAppUtilClass.SiclDevice.ConnectionType.Unknown:
                    return Framework.ConnectionType.Unknown;
                case AgtAppUtilClass.SiclDevice.ConnectionType.Gpib:
                    return Framework.ConnectionType.Gpib;
                default:
                    throw new ArgumentOutOfRangeException("connectionType");
            }
        }

        /// <summary>
        /// Mirror of the connection-type ToUdaType, with the same two-member coverage and the same
        /// exception for anything else.
        /// </summary>
        public static AgtAppUtilClass.SiclDevice.ConnectionType ToFwType(Framework.ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case Framework.ConnectionType.Unknown:
                    return AgtAppUtilClass.SiclDevice.ConnectionType.Unknown;
                case Framework.ConnectionType.Gpib:
                    return AgtAppUtilClass.SiclDevice.ConnectionType.Gpib;
                default:
                    throw new ArgumentOutOfRangeException("connectionType");
            }
        }

        /// <summary>
        /// Maps the upper-case FxNode names to their Pascal-case counterparts, for example
        /// INPUTINVERTED becomes InputInverted.
        /// </summary>
        public static Framework.FxType ToUdaType(FxNode.FxType fx)
        {
            switch (fx)
            {
                case FxNode.FxType.FUNCTION:
                    return Framework.FxType.Function;
                case FxNode.FxType.OUTPUTDATA:
                    return Framework.FxType.OutputData;
                case FxNode.FxType.INPUTNORMAL:
                    return Framework.FxType.InputNormal;
                case FxNode.FxType.INPUTINVERTED:
                    return Framework.FxType.InputInverted;
                case FxNode.FxType.CONTENT:
                    return Framework.FxType.Content;
                default:
                    throw new ArgumentOutOfRangeException("fx");
            }
        }

        /// <summary>
        /// Reverse of the FxNode conversion, turning Pascal-case Framework.FxType members back into
        /// the upper-case FxNode ones.
        /// </summary>
        public static FxNode.FxType ToFwType(Framework.FxType fx)
        {
            switch (fx)
            {
                case Framework.FxType.Function:
                    return FxNode.FxType.FUNCTION;
                case Framework.FxType.OutputData:
                    return FxNode.FxType.OUTPUTDATA;
                case Framework.FxType.InputNormal:
                    return FxNode.FxType.INPUTNORMAL;
                case Framework.FxType.InputInverted:
                    return FxNode.FxType.INPUTINVERTED;
                case Framework.FxType.Content:
                    return FxNode.FxType.CONTENT;
                default:
                    throw new ArgumentOutOfRangeException("fx");
            }
        }

        /// <summary>
        /// Carries all seven limit kinds across by name, including None and the two-sided Range.
        /// </summary>
        public static Framework.LimitsType ToUdaType(ComplianceLimits.LimitsType type)
        {
            switch (type)
            {
                case ComplianceLimits.LimitsType.None:
                    return Framework.LimitsType.None;
                case ComplianceLimits.LimitsType.Equal:
                    return Framework.LimitsType.Equal;
                case ComplianceLimits.LimitsType.GreaterThan:
                    return Framework.LimitsType.GreaterThan;
                case ComplianceLimits.LimitsType.GreaterThanOrEqual:
                    return Framework.LimitsType.GreaterThanOrEqual;
                case ComplianceLimits.LimitsType.LessThan:
                    return Framework.LimitsType.LessThan;
                case ComplianceLimits.LimitsType.LessThanOrEqual:
                    return Framework.LimitsType.LessThanOrEqual;
                case ComplianceLimits.LimitsType.Range:
                    return Framework.LimitsType.Range;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Inverse of the limits conversion; an unlisted value throws with the parameter name type.
        /// </summary>
        public static ComplianceLimits.LimitsType ToFwType(Framework.LimitsType type)
        {
            switch (type)
            {
                case Framework.LimitsType.None:
                    return ComplianceLimits.LimitsType.None;
                case Framework.LimitsType.Equal:
                    return ComplianceLimits.LimitsType.Equal;
                case Framework.LimitsType.GreaterThan:
                    return ComplianceLimits.LimitsType.GreaterThan;
                case Framework.LimitsType.GreaterThanOrEqual:
                    return ComplianceLimits.LimitsType.GreaterThanOrEqual;
                case Framework.LimitsType.LessThan:
                    return ComplianceLimits.LimitsType.LessThan;
                case Framework.LimitsType.LessThanOrEqual:
                    return ComplianceLimits.LimitsType.LessThanOrEqual;
                case Framework.LimitsType.Range:
                    return ComplianceLimits.LimitsType.Range;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
}
