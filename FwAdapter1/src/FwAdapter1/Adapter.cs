/*
 * Exposes the framework's constants, static methods, singletons and factory methods through one
 * serializable object, each held in a fixed adapter created with the Adapter. Code elsewhere in
 * the assembly reaches framework members by name through ExecuteDynamicFwCall, which calls the
 * framework's ExecuteDynamicService by reflection.
 */
namespace Agilent.N5467A.FwAdapter1
{
	using System;
	using System.Reflection;
	using Agilent.N5467A.FwAdapter1.Singletons;
	using Agilent.N5467A.FrameworkApi;

	[Serializable]
	public class Adapter : IFwAdapter
	{
		private readonly ConstantAdapters mConstantAdapters = new ConstantAdapters();
		private readonly FactoryMethods mFactoryMethods = new FactoryMethods();
		private readonly SingletonAdapters mSingletons = new SingletonAdapters();
		private readonly StaticMethodAdapters mStaticMethodAdapters = new StaticMethodAdapters();

		public IFwConstants Constants
		{
			get
			{
				return this.mConstantAdapters;
			}
		}

		public IFwStaticMethods StaticMethods
		{
			get
			{
				return this.mStaticMethodAdapters;
			}
		}

		public IFwSingletons Singletons
		{
			get
			{
				return this.mSingletons;
			}
		}

		public IFwFactoryMethods FactoryMethods
		{
			get
			{
				return this.mFactoryMethods;
			}
		}

		public string UdaStepNamespace
		{
			get
			{
				// Taken from the step type itself, so it follows whatever namespace the Uda step
				// classes are compiled into.
				return typeof(Steps.UdaAbortStep).Namespace;
			}
		}

		private static MethodInfo FwDynamicServiceExecutor
		{
			get
			{
				// Looked up by reflection on every access; if the method is absent, a
				// NotImplementedException naming it is thrown.
				MethodInfo ret = typeof(AgilentATE.Framework.FW).UnderlyingSystemType.GetMethod("ExecuteDynamicService");
				if (ret == null)
				{
					throw new NotImplementedException("ExecuteDynamicService");
				}

				return ret;
			}
		}

		internal static object[] ExecuteDynamicFwCall(string propertyOrMethodName)
		{
			return ExecuteDynamicFwCall(propertyOrMethodName, new object[] { });
		}

		internal static object[] ExecuteDynamicFwCall(string propertyOrMethodName, object[] args)
		{
			// The service takes two arguments, the member name and its own argument array, so args
			// is nested as the second element rather than spread.
			var formattedArgs = new[] { (object)propertyOrMethodName, args };
			try
			{
				object ret = Adapter.FwDynamicServiceExecutor.Invoke(null, formattedArgs);
				return ret as object[];
			}
			catch (TargetInvocationException e)
			{
				// Rethrows the exception raised inside the framework method instead of the
				// reflection wrapper around it.
				throw e.InnerException;
			}
		}
	}
}
