namespace Agilent.N5467A.FwAdapter1.Classes
{
    using System.Linq;
    using System.Windows.Forms;

    using Agilent.N5467A.FrameworkApi;
    using Agilent.Infiniium.AppFW.Remote;

    using TestStepLib;

    /// <summary>
    /// Wraps framework object.
    /// </summary>
    public class UserMsgDlgAdapter : IFwUserMsgDlgAdapter
    {
        #region Fields

        /// <summary>
        /// This adapter owns the dialog. FactoryMethods creates one dialog per adapter, and Dispose
        /// forwards to it.
        /// </summary>
        private readonly UserMsgDlg mFwObject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserMsgDlgAdapter"/> class.
        /// </summary>
        /// <param name="fwObject">
        /// The fw object.
        /// </param>
        public UserMsgDlgAdapter(UserMsgDlg fwObject)
        {
            mFwObject = fwObject;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public Form Owner
        {
            get
            {
                return mFwObject.Owner;
            }

            set
            {
                mFwObject.Owner = value;
            }
        }

        /// <summary>
        /// Gets or sets the args.
        /// </summary>
        /// <value>
        /// The args.
        /// </value>
        public IFwMessageEventArgsAdapter Args
        {
            get
            {
                // Returns a new adapter around the dialog's current args on each read.
                return mFwObject.Args.ToUdaType();
            }

            set
            {
                // Stores a copy built from value, so edits made to value after this assignment do
                // not reach the dialog. A null value throws.
                mFwObject.Args = value.ToFwType();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [top most].
        /// </summary>
        /// <value>
        /// <c>true</c> if [top most]; otherwise, <c>false</c>.
        /// </value>
        public bool TopMost
        {
            get
            {
                return mFwObject.TopMost;
            }

            set
            {
                mFwObject.TopMost = value;
            }
        }

        /// <summary>
        /// Gets or sets the start position.
        /// </summary>
        /// <value>
        /// The start position.
        /// </value>
        public FormStartPosition StartPosition
        {
            get
            {
                return mFwObject.StartPosition;
            }

            set
            {
                mFwObject.StartPosition = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The show dialog.
        /// </summary>
        /// <param name="form">
        /// The form.
        /// </param>
        /// <returns>
        /// The <see cref="DialogResult"/>.
        /// </returns>
        public DialogResult ShowDialog(Form form)
        {
            // The owner must be a Form here, unlike DataInputDlgAdapter, which takes any
            // IWin32Window.
            return mFwObject.ShowDialog(form);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposes the wrapped dialog itself. Call it only once the dialog is no longer
            // needed.
            mFwObject.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Wraps DataInputDlg framework object.
    /// </summary>
    public class DataInputDlgAdapter : IFwDataInputDlgAdapter
    {
        #region Fields

        /// <summary>
        /// Owned as in UserMsgDlgAdapter: Dispose forwards to it.
        /// </summary>
        private readonly DataInputDlg mFwObject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataInputDlgAdapter"/> class.
        /// </summary>
        /// <param name="fwObject">
        /// The fw object.
        /// </param>
        public DataInputDlgAdapter(DataInputDlg fwObject)
        {
            mFwObject = fwObject;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [top most].
        /// </summary>
        /// <value>
        /// <c>true</c> if [top most]; otherwise, <c>false</c>.
        /// </value>
        public bool TopMost
        {
            get
            {
                return mFwObject.TopMost;
            }

            set
            {
                mFwObject.TopMost = value;
            }
        }

        /// <summary>
        /// Gets or sets the start position.
        /// </summary>
        /// <value>
        /// The start position.
        /// </value>
        public FormStartPosition StartPosition
        {
            get
            {
                return mFwObject.StartPosition;
            }

            set
            {
                mFwObject.StartPosition = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The show dialog.
        /// </summary>
        /// <param name="form">
        /// The form.
        /// </param>
        /// <returns>
        /// The <see cref="DialogResult"/>.
        /// </returns>
        public DialogResult ShowDialog(IWin32Window form)
        {
            // Any IWin32Window is passed straight through as the owner.
            return mFwObject.ShowDialog(form);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            mFwObject.Dispose();
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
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
        /// Gets or sets the data.
        /// </summary>
        public string Data
        {
            get
            {
                return mFwObject.Data;
            }

            set
            {
                mFwObject.Data = value;
            }
        }

        /// <summary>
        /// Gets or sets the instructions.
        /// </summary>
        public string Instructions
        {
            get
            {
                return mFwObject.Instructions;
            }

            set
            {
                mFwObject.Instructions = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps framework object.
    /// </summary>
    public class OneOfNComboAdapter : IFwOneOfNComboAdapter
    {
        #region Fields

        /// <summary>
        /// Exposed unchanged through FwObject for code that needs the framework combo itself.
        /// </summary>
        private readonly OneOfNCombo mFwObject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OneOfNComboAdapter"/> class.
        /// </summary>
        /// <param name="fwObject">
        /// The fw object.
        /// </param>
        public OneOfNComboAdapter(OneOfNCombo fwObject)
        {
            mFwObject = fwObject;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the fw object.
        /// </summary>
        /// <value>
        /// The fw object.
        /// </value>
        public object FwObject => mFwObject;

        /// <summary>
        /// Gets or sets the label string.
        /// </summary>
        /// <value>
        /// The label string.
        /// </value>
        public string LabelString
        {
            get
            {
                return mFwObject.LabelString;
            }

            set
            {
                mFwObject.LabelString = value;
            }
        }

        /// <summary>
        /// Gets or sets the choices.
        /// </summary>
        /// <value>
        /// The choices.
        /// </value>
        public IFwChoiceAdapter[] Choices
        {
            get
            {
                // Each read builds a new array of new ChoiceAdapter objects. Replacing an element
                // of the returned array does not change the combo.
                return mFwObject.Choices.Select(c => new ChoiceAdapter(c) { Name = c.Name, Value = c.Value })
                    .ToArray();
            }

            set
            {
                // Stores new Choice copies rather than the passed adapters, so later edits to
                // those adapters are not seen. A null array throws from LINQ.
                mFwObject.Choices = value.Select(c => new Choice { Name = c.Name, Value = c.Value }).ToArray();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [can edit].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can edit]; otherwise, <c>false</c>.
        /// </value>
        public bool CanEdit
        {
            get
            {
                return mFwObject.CanEdit;
            }

            set
            {
                mFwObject.CanEdit = value;
            }
        }

        #endregion
    }
}
