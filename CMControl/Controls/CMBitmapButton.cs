/*
 * Draws the button by swapping its background among four assigned images. Mouse and enabled-state
 * events set two flags, then ButtonChange picks the image from those flags and Enabled. Setting
 * MouseOffImage also resizes the control to fit that image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace CMControl.Controls
{
    public class CMBitmapButton : System.Windows.Forms.UserControl
    {
        System.ComponentModel.Container components = null;

		private Image _MouseOverImage = null;
		private Image _MouseOffImage  = null;
		private Image _MouseClickImage = null;
		private Image _MouseDisableImage = null;
		
		bool    mousedown = false;
		bool    mouseenter = false;
#region Component Property Editor
		public Image MouseOverImage
		{
			get { return _MouseOverImage; }
			set { _MouseOverImage = value; }
		}

		public Image MouseOffImage
		{
			get { return _MouseOffImage; }
			// Shows the new off image at once and resizes the control to it, so a 120x40 image
			// makes the control 120x40.
			set { _MouseOffImage = value;
				  this.BackgroundImage = _MouseOffImage;
				  this.Size = new Size(_MouseOffImage.Width,_MouseOffImage.Height);
			}
		}
		public Image MouseClickImage
		{
			get { return _MouseClickImage; }
			set { _MouseClickImage = value; }
		}
		public Image MouseDisableImage
		{
			get { return _MouseDisableImage; }
			set { _MouseDisableImage = value; }
		}
#endregion		
		
        public CMBitmapButton()
        {
            InitializeComponent();
        }
		
		private bool MouseDownEx
		{
			get { return mousedown;  }
			set { mousedown = value; }
		}

		// Mouse 충돌 체크
		private bool MouseEnterEx
		{
			get { return mouseenter;  }
			set { mouseenter = value; }
		}
		
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}
  #region Component Designer generated code
		private void InitializeComponent()
		{
			this.Font = new System.Drawing.Font("굴림", 9F);
			this.Name = "CMBitmapButton";
			this.Size = new System.Drawing.Size(88, 56);
			this.EnabledChanged += new EventHandler(CMBitmapButton_EnabledChanged);
			this.Load += new EventHandler(CMBitmapButton_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CMBitmapButton_MouseUp);
			this.MouseEnter += new System.EventHandler(this.CMBitmapButton_MouseEnter);
			this.MouseHover += new System.EventHandler(this.CMBitmapButton_MouseHover);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CMBitmapButton_MouseMove);
			this.MouseLeave += new System.EventHandler(this.CMBitmapButton_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CMBitmapButton_MouseDown);
		}
  #endregion
        
		private void CMBitmapButton_Load(object sender, EventArgs e)
		{
			// An unset off image leaves the designer background unchanged.
			if (MouseOffImage != null)
				this.BackgroundImage = MouseOffImage;
		}
		/***********************************
		 *  MOUSEOVER,MOUSEOFF,MOUSECLICK
		 * *********************************/
		private void ButtonChange()
		{
			 // Disabled outranks pressed, which outranks hovered, so pressing inside the control
			 // shows MouseClickImage. An unassigned image shows no background.
			 if ( this.Enabled ) 
			 {
				if ( MouseDownEx ) this.BackgroundImage = MouseClickImage;
				else
				{
					if ( MouseEnterEx) this.BackgroundImage = MouseOverImage;
					else               this.BackgroundImage = MouseOffImage;
				}
			 }
			 else this.BackgroundImage = MouseDisableImage;
		}

		private void CMBitmapButton_MouseDown(object sender, MouseEventArgs e)
		{
			MouseDownEx = true;
			ButtonChange();
		}

		private void CMBitmapButton_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the pressed flag falls back to the over or off image, depending on whether
			// the pointer is still inside.
			MouseDownEx = false;
			ButtonChange();
		}

		private void CMBitmapButton_MouseLeave(object sender, EventArgs e)
		{
			MouseEnterEx = false;
			ButtonChange();
		}

		private void CMBitmapButton_MouseEnter(object sender, EventArgs e)
		{
			MouseEnterEx = true;
			ButtonChange();
		}

		private void CMBitmapButton_MouseHover(object sender, EventArgs e)
		{
			// Sets the same flag as MouseEnter, so hovering keeps the over image.
			MouseEnterEx = true;
			ButtonChange();
		}
				
		private void CMBitmapButton_MouseMove(object sender, MouseEventArgs e)
		{
			// Only reapplies the current choice; no flag changes here.
			ButtonChange();
		}

		private void CMBitmapButton_EnabledChanged(object sender, EventArgs e)
		{
			// Switches to or away from MouseDisableImage as soon as Enabled changes.
			ButtonChange();
		}
	}
}
