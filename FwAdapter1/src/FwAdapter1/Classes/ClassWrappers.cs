namespace Agilent.N5467A.FwAdapter1.Classes
{
    using Agilent.N5467A.FrameworkApi;
    using AgtAppUtilClass;

    using MathExpr;
    using Framework = Agilent.N5467A.FrameworkApi.Framework;

    /// <summary>
    /// Wraps framework object.
    /// </summary>
    public class NegateNodeAdapter : NodeAdapter
    {
        #region Fields

        private readonly NegateNode mFwObject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NegateNodeAdapter"/> class.
        /// </summary>
        /// <param name="fwObject">
        /// The fw object.
        /// </param>
        public NegateNodeAdapter(NegateNode fwObject)
            : base(fwObject)
        {
            mFwObject = fwObject;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The to string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return mFwObject.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Wraps framework object.
    /// </summary>
    public class AskForDataArgsAdapter : IFwAskForDataArgsAdapter
    {
        #region Fields

        /// <summary>
        /// Only the Browse members check the host FSL. The other properties forward without any
        /// check.
        /// </summary>
        private readonly AskForDataArgs mFwObject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AskForDataArgsAdapter"/> class.
        /// </summary>
        /// <param name="fwObject">
        /// The fw object.
        /// </param>
        public AskForDataArgsAdapter(AskForDataArgs fwObject)
        {
            mFwObject = fwObject;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [wrap].
        /// </summary>
        /// <value>
        /// <c>true</c> if [wrap]; otherwise, <c>false</c>.
        /// </value>
        public bool Wrap
        {
            get
            {
                return mFwObject.Wrap;
            }

            set
            {
                mFwObject.Wrap = value;
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message
        {
            get
            {
                return mFwObject.Message;
            }

            set
            {
                mFwObject.Message = value;
            }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public string Caption
        {
            get
            {
                return mFwObject.Caption;
            }

            set
            {
                mFwObject.Caption = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial data.
        /// </summary>
        /// <value>
        /// The initial data.
        /// </value>
        public string InitialData
        {
            get
            {
                return mFwObject.InitialData;
            }

            set
            {
                mFwObject.InitialData = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [browse enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [browse enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool BrowseEnabled
        {
            get
            {
                // The host FSL is queried on every access and is not cached.
                var fslVersion = Framework.Api.Singletons.HardwareProfile.GetHostAppMaxSupportedFsl();

                if (fslVersion >= Framework.Api.Singletons.HardwareProfile.AskForDataBrowseFeatureMinFsl)
                {
                    var newApi = new BrowsePropertyAccessors();
                    return newApi.GetBrowseEnabled(mFwObject);
                }

                // Below the minimum FSL, reads report browsing as disabled.
                return false;
            }

            set
            {
                // Below the minimum FSL, the assignment is dropped without error, so a later read
                // still returns false.
                var fslVersion = Framework.Api.Singletons.HardwareProfile.GetHostAppMaxSupportedFsl();

                if (fslVersion >= Framework.Api.Singletons.HardwareProfile.AskForDataBrowseFeatureMinFsl)
                {
                    var newApi = new BrowsePropertyAccessors();
                    newApi.SetBrowseEnabled(mFwObject, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the browse file.
        /// </summary>
        /// <value>
        /// The type of the browse file.
        /// </value>
        public string BrowseFileType
        {
            get
            {
                var fslVersion = Framework.Api.Singletons.HardwareProfile.GetHostAppMaxSupportedFsl();

                if (fslVersion >= Framework.Api.Singletons.HardwareProfile.AskForDataBrowseFeatureMinFsl)
                {
                    var newApi = new BrowsePropertyAccessors();
                    return newApi.GetBrowseFileType(mFwObject);
                }

                // Below the minimum FSL, reads return an empty string whatever was assigned.
                return string.Empty;
            }

            set
            {
                // Below the minimum FSL, the assignment is dropped without error.
                var fslVersion = Framework.Api.Singletons.HardwareProfile.GetHostAppMaxSupportedFsl();

                if (fslVersion >= Framework.Api.Singletons.HardwareProfile.AskForDataBrowseFeatureMinFsl)
                {
                    var newApi = new BrowsePropertyAccessors();
                    newApi.SetBrowseFileType(mFwObject, value);
                }
            }
        }

        #endregion

        /// <summary>
        /// This class holds the only direct references to the Browse members, so they are compiled
        /// only after a version check has passed.
        /// </summary>
        private class BrowsePropertyAccessors
        {
            #region Public Methods and Operators

            public bool GetBrowseEnabled(AskForDataArgs fwObject)
            {
                return fwObject.BrowseEnabled;
            }

            public void SetBrowseEnabled(AskForDataArgs fwObject, bool value)
            {
                fwObject.BrowseEnabled = value;
            }
            #endregion

            public string GetBrowseFileType(AskForDataArgs fwObject)
            {
                return fwObject.BrowseFileType;
            }

            public void SetBrowseFileType(AskForDataArgs fwObject, string value)
            {
                fwObject.BrowseFileType = value;
            }
        }
    }
}
