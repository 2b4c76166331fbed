/*
 * Shows a modal picker over Choice objects: the combo lists each Name, and the dialog returns the
 * matching Value. Callers set Caption, Instructions, Choices, CanEdit and SelectedChoiceValue
 * before showing it; OnLoad then fills the combo and lays out the controls once, so later changes
 * to these are not reflected. Only the OK click writes SelectedChoiceValue back, so after Cancel
 * or Escape it still holds the initial value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TestStepLib;

namespace Agilent.N5467A.FwAdapter1.Forms
{
    /// <summary>
    /// Asks the user to pick a config value from its choices or, when CanEdit, to type one.
    /// </summary>
    public class UserConfigComboDialog : Form
    {
        /// <summary>
        /// Pixel margin around the content; half of it separates the label from the combo and the
        /// two buttons from each other. The client area is 360 + 2 × 12 = 384 wide.
        /// </summary>
        private const int Gap = 12;
        private const int ContentWidth = 360;

        private readonly Label mInstructionsLabel = new Label { AutoSize = false };
        private readonly ComboBox mComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button mOkButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button mCancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private List<Choice> mChoices = new List<Choice>();
        private bool mCanEdit;
        private string mSelectedChoiceValue = string.Empty;

        public UserConfigComboDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = mOkButton;
            CancelButton = mCancelButton;
            Controls.AddRange(new Control[] { mInstructionsLabel, mComboBox, mOkButton, mCancelButton });
            // Runs when OK is clicked or Enter triggers the accept button, before the modal loop
            // closes the form, so the result is in place when ShowDialog returns.
            mOkButton.Click += (sender, e) => mSelectedChoiceValue = mChosenValue();
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Instructions
        {
            get { return mInstructionsLabel.Text; }
            set { mInstructionsLabel.Text = value; }
        }

        public List<Choice> Choices
        {
            get { return mChoices; }
            set { mChoices = value ?? new List<Choice>(); }
        }

        /// <summary>
        /// Whether the user may type a value that is not one of the choices.
        /// </summary>
        public bool CanEdit
        {
            get { return mCanEdit; }
            set { mCanEdit = value; }
        }

        /// <summary>
        /// The value of the choice shown selected at first; after OK, the value of the chosen choice or the typed text.
        /// </summary>
        public string SelectedChoiceValue
        {
            get { return mSelectedChoiceValue; }
            // Null becomes empty, as with Choices, so the comparisons in mFillComboBox and
            // mChosenValue never meet a null field.
            set { mSelectedChoiceValue = value ?? string.Empty; }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            mFillComboBox();
            mLayOut();
            base.OnLoad(e);
        }

        private void mFillComboBox()
        {
            mComboBox.DropDownStyle = mCanEdit ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            mComboBox.Items.Clear();
            foreach (var choice in mChoices)
            {
                mComboBox.Items.Add(choice.Name);
            }

            // Matches by Value, taking the first match: with choices (Fast, 1) and (Slow, 2) and
            // value 2, index 1 shows Slow; with value 3 and CanEdit, the text shows 3; without
            // CanEdit nothing is selected.
            var selected = mChoices.FindIndex(c => c.Value == mSelectedChoiceValue);
            if (selected >= 0)
            {
                mComboBox.SelectedIndex = selected;
            }
            else if (mCanEdit)
            {
                mComboBox.Text = mSelectedChoiceValue;
            }
        }

        private void mLayOut()
        {
            // With no instructions the label has height 0, so the combo sits 12 + 6 = 18 pixels
            // from the top.
            var labelHeight = string.IsNullOrEmpty(Instructions) ? 0 : mInstructionsLabel.GetPreferredSize(new Size(ContentWidth, 0)).Height;
            mInstructionsLabel.SetBounds(Gap, Gap, ContentWidth, labelHeight);
            mComboBox.SetBounds(Gap, mInstructionsLabel.Bottom + Gap / 2, ContentWidth, mComboBox.Height);
            var buttonsTop = mComboBox.Bottom + Gap;
            // Cancel's right edge meets the content's right edge at 12 + 360 = 372, and OK sits 6
            // pixels to its left.
            mCancelButton.Location = new Point(Gap + ContentWidth - mCancelButton.Width, buttonsTop);
            mOkButton.Location = new Point(mCancelButton.Left - Gap / 2 - mOkButton.Width, buttonsTop);
            ClientSize = new Size(ContentWidth + 2 * Gap, mOkButton.Bottom + Gap);
        }

        // The chosen choice's value; when CanEdit, a typed text that is not a choice's name is the value itself.
        private string mChosenValue()
        {
            // The selected index wins while its name still matches the text, so among duplicate
            // names the chosen entry is kept rather than the first one Find would return. Example
            // with (Fast, 1) and (Slow, 2): typing Slow gives 2; typing 7 gives 7 with CanEdit,
            // else the initial value.
            var index = mComboBox.SelectedIndex;
            if (index >= 0 && mComboBox.Text == mChoices[index].Name)
            {
                return mChoices[index].Value;
            }

            var named = mChoices.Find(c => c.Name == mComboBox.Text);
            if (named != null)
            {
                return named.Value;
            }
            return mCanEdit ? mComboBox.Text : mSelectedChoiceValue;
        }
    }
}
