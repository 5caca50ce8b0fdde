/*
 * Lets the user choose which face-detection cascade one camera display control uses, from two
 * independent radio-button groups. The camera constructor reads the control's current
 * CamCascadeFile and CamCascadeFileFr and checks the matching button in each group. A value
 * outside the listed options is replaced by the first option and written back to the control. Each
 * Checked handler maps the sending button to an enum value, stores it in the public field and
 * pushes it straight to the control, so a choice takes effect immediately. The parameterless
 * constructor leaves cameraDisp null, so its handlers only update the fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PDCViewer
{
	/// <summary>
	/// FaceDetectSettingWindow
	/// </summary>
	public partial class FaceDetectSettingWindow : Window
    {
        /// <summary>
        /// Holds the resource title; only the camera constructor appends the camera ID and assigns
        /// Title, so the parameterless constructor keeps the XAML title.
        /// </summary>
        private string windowTitle = PDCViewer.Properties.Resources.FaceDetSetWindow_Title;

        /// <summary>
        /// Current selection of each group, kept in step with the checked radio button and public
        /// so a holder of the window can read it.
        /// </summary>
        public CascadeFile cascadeFile;
        public CascadeFileFr cascadeFileFr;

        /// <summary>
        /// Control whose cascade properties are written directly by the Checked handlers; null when
        /// the parameterless constructor is used.
        /// </summary>
        private CameraDisplayControl cameraDisp;

        /// <INITIALIZE>
        public FaceDetectSettingWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The control's stored values are the source of truth for the initial radio state; nothing
        /// is read from the buttons here.
        /// </summary>
        public FaceDetectSettingWindow(CameraDisplayControl camDisp)
        {
            InitializeComponent();

            cameraDisp = camDisp;

            cascadeFile = camDisp.CamCascadeFile;
            if (cascadeFile == CascadeFile.Cascade_FrontalFace)
            {
                rbCascadeFrontal.IsChecked = true;
            }
            else if (cascadeFile == CascadeFile.Cascade_ProfileFace)
            {
                rbCascadeProfile.IsChecked = true;
            }
            else if (cascadeFile == CascadeFile.Cascade_ProfileFaceReverse)
            {
                rbCascadeProfileRev.IsChecked = true;
            }
            else if (cascadeFile == CascadeFile.Cascade_ProfileFaceBoth)
            {
                rbCascadeProfileBoth.IsChecked = true;
            }
            else if (cascadeFile == CascadeFile.Cascade_FrontalProfileBoth)
            {
                rbCascadeFrontalProfileBoth.IsChecked = true;
            }
            else
            {
                // Falls back to frontal and writes the fallback back so the control and the
                // checked button agree.
                cascadeFile = CascadeFile.Cascade_FrontalFace;
                camDisp.CamCascadeFile = cascadeFile;
                rbCascadeFrontal.IsChecked = true;
            }

            cascadeFileFr = camDisp.CamCascadeFileFr;
            if (cascadeFileFr == CascadeFileFr.Cascade_FrDefault)
            {
                rbCascadeFrDefault.IsChecked = true;
            }
            else if (cascadeFileFr == CascadeFileFr.Cascade_FrAlt)
            {
                rbCascadeFrAlt.IsChecked = true;
            }
            else if (cascadeFileFr == CascadeFileFr.Cascade_FrLbp)
            {
                rbCascadeFrLbp.IsChecked = true;
            }
            else if (cascadeFileFr == CascadeFileFr.Cascade_FrLbpImp)
            {
                rbCascadeFrLbpImp.IsChecked = true;
            }
            else if (cascadeFileFr == CascadeFileFr.Cascade_FrVisionAry)
            {
                rbCascadeFrVisionAry.IsChecked = true;
            }
            else
            {
                // Same fallback for the second group: default option stored locally and on the
                // control.
                cascadeFileFr = CascadeFileFr.Cascade_FrDefault;
                camDisp.CamCascadeFileFr = cascadeFileFr;
                rbCascadeFrDefault.IsChecked = true;
            }

            // Produces the resource title followed by " Camera ID:" and the control's CamSerial.
            windowTitle = windowTitle + " Camera ID:" + cameraDisp.CamSerial;
            this.Title = windowTitle;
        }
        /// </INITIALIZE>

        // Event Listener
        // Radio Buttons
        /// <CASCADE>
        private void rbCascade_Checked(object sender, RoutedEventArgs e)
        {
            // A sender matching none of the five buttons leaves cascadeFile unchanged, and the
            // unchanged value is still written to the control below.
            if (sender == rbCascadeFrontal)
            {
                this.cascadeFile = CascadeFile.Cascade_FrontalFace;
            }
            else if (sender == rbCascadeProfile)
            {
                this.cascadeFile = CascadeFile.Cascade_ProfileFace;
            }
            else if (sender == rbCascadeProfileRev)
            {
                this.cascadeFile = CascadeFile.Cascade_ProfileFaceReverse;
            }
            else if (sender == rbCascadeProfileBoth)
            {
                this.cascadeFile = CascadeFile.Cascade_ProfileFaceBoth;
            }
            else if (sender == rbCascadeFrontalProfileBoth)
            {
                this.cascadeFile = CascadeFile.Cascade_FrontalProfileBoth;
            }

            // Guards the parameterless-constructor case, where there is no control to update.
            if (cameraDisp != null)
            {
                cameraDisp.CamCascadeFile = this.cascadeFile;
            }
        }

        private void rbCascadeFr_Checked(object sender, RoutedEventArgs e)
        {
            // Same mapping as rbCascade_Checked for the second group, updating only cascadeFileFr
            // and CamCascadeFileFr.
            if (sender == rbCascadeFrDefault)
            {
                this.cascadeFileFr = CascadeFileFr.Cascade_FrDefault;
            }
            else if (sender == rbCascadeFrAlt)
            {
                this.cascadeFileFr = CascadeFileFr.Cascade_FrAlt;
            }
            else if (sender == rbCascadeFrLbp)
            {
                this.cascadeFileFr = CascadeFileFr.Cascade_FrLbp;
            }
            else if (sender == rbCascadeFrLbpImp)
            {
                this.cascadeFileFr = CascadeFileFr.Cascade_FrLbpImp;
            }
            else if (sender == rbCascadeFrVisionAry)
            {
                this.cascadeFileFr = CascadeFileFr.Cascade_FrVisionAry;
            }

            // Without a control the choice lives only in cascadeFileFr.
            if (cameraDisp != null)
            {
                cameraDisp.CamCascadeFileFr = this.cascadeFileFr;
            }
        }
        /// </CASCADE>

        // Event Listener
        // Buttons

        /// <Event:btApply_Click>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            
        }
		/// </Event:btApply_Click>

        /// <Event:Window_Closing>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        /// <Event:Window_Closing>

		/// <Event:btLogout_Click>
		private void btLogout1_Click(object sender, RoutedEventArgs e)
		{
        }
        /// </Event:btLogout_Click>

		/// <Event:btLogout2_Click>
		private void btLogout2_Click(object sender, RoutedEventArgs e)
        {
		}
        /// </Event:btLogout2>

        #region Gabage
        private void rbCascadeFrontal_Checked(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("a");
        }

        private void rbCascadeProfile_Checked(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
