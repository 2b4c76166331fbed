/*
 * Gives static access to one IFwAdapter kept in a static field. Every property goes through
 * mGetAdapter and then down to the adapter's group and member, reading them anew on each call, so
 * nothing is cached and a replaced adapter takes effect at once. Until SetAdapter has run, every
 * property throws InvalidOperationException.
 */
using System;

namespace Agilent.N5467A.FrameworkApi.Framework
{
    /// <summary>
    /// Reaches the current framework adapter. The add-in's MainModel hands the adapter over when the framework
    /// creates the add-in's event sink; nothing else sets it.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Null until SetAdapter runs; a later call replaces the adapter.
        /// </summary>
        private static IFwAdapter sAdapter;

        public static IFwStaticMethods StaticMethods
        {
            get { return mGetAdapter().StaticMethods; }
        }

        public static string UdaStepNamespace
        {
            get { return mGetAdapter().UdaStepNamespace; }
        }

        /// <summary>
        /// Internal, so only code in this assembly can set the adapter; a null argument throws
        /// before assignment, leaving any earlier adapter in place.
        /// </summary>
        internal static void SetAdapter(IFwAdapter adapter)
        {
            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }
            sAdapter = adapter;
        }

        private static IFwAdapter mGetAdapter()
        {
            if (sAdapter == null)
            {
                throw new InvalidOperationException("No framework adapter yet: the add-in's MainModel hands it over when the framework creates AppEvents.");
            }
            return sAdapter;
        }

        /// <summary>
        /// Mirrors IFwSingletons, forwarding each property to the current adapter's Singletons.
        /// </summary>
        public static class Singletons
        {
            public static IFwEvaluator Evaluator
            {
                get { return mGetAdapter().Singletons.Evaluator; }
            }

            public static IFwSettings Settings
            {
                get { return mGetAdapter().Singletons.Settings; }
            }

            public static IFwConfig Config
            {
                get { return mGetAdapter().Singletons.Config; }
            }

            public static IFwIoManager IoManager
            {
                get { return mGetAdapter().Singletons.IoManager; }
            }

            public static IFwRunManager RunManager
            {
                get { return mGetAdapter().Singletons.RunManager; }
            }

            public static IFwHardwareProfile HardwareProfile
            {
                get { return mGetAdapter().Singletons.HardwareProfile; }
            }

            public static IFwAppInfo AppInfo
            {
                get { return mGetAdapter().Singletons.AppInfo; }
            }
        }
    }
}
