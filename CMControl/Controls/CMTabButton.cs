/*
 * Draws a tab-style button by swapping BackgroundImage among an active, a pressed, a hover and a
 * resting image. The mouse handlers wired in InitializeComponent only update two private flags,
 * pressed and pointer-inside, and then call ButtonChange. ButtonChange picks the image from those
 * flags and ActiveStatus. Each image setter also resizes the control to its image, so the
 * control's size follows whichever image was assigned last.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CMControl.Controls
{
	public partial class CMTabButton : UserControl
	{
		#region Definitions

		/// <summary>
		/// An image left null means the matching state shows no background image.
		/// </summary>
		Image _MouseOverImage   = null;
		Image _MouseOffImage    = null;
		Image _MouseClickImage  = null;
		Image _MouseActiveImage = null;
		bool _Active		   = false;

		#endregion

		#region Constructor

		public CMTabButton()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public Image MouseOverImage
        {
			set 
            { 
				_MouseOverImage = value;
				// Each image setter shows the resting image rather than the one just assigned, so
				// the picture only changes on the next mouse event or ActiveStatus change.
				this.BackgroundImage	= _MouseOffImage;
				// The value must not be null, since its Width and Height are read; assigning a
				// 120x30 image makes the control 120x30 whatever size the designer gave it.
				this.Size					= new System.Drawing.Size(_MouseOverImage.Width,_MouseOverImage.Height);
            }

			get
            {
				return _MouseOverImage;
            }
        }

		public Image MouseOffImage
		{
			set 
            { 
				_MouseOffImage = value;
				this.BackgroundImage	= _MouseOffImage;
				this.Size				= new System.Drawing.Size(_MouseOffImage.Width,_MouseOffImage.Height);
            }

			get
            {
				return _MouseOffImage;
            }
		}
	
		public Image MouseClickImage
		{
			set 
            { 
				_MouseClickImage	= value;
				this.BackgroundImage	= _MouseOffImage;
				this.Size				= new System.Drawing.Size(_MouseClickImage.Width,_MouseClickImage.Height);
            }

			get
            {
				return _MouseClickImage;
            }
		}

		public Image MouseActiveImage
		{
			set 
            { 
				_MouseActiveImage	= value;
				this.BackgroundImage	= _MouseOffImage;
				this.Size				= new System.Drawing.Size(_MouseActiveImage.Width,_MouseActiveImage.Height);
            }

			get
            {
				return _MouseActiveImage;
            }
		}

		/// <summary>
		/// True between MouseDown and MouseUp; ButtonChange ranks it above the hover flag.
		/// </summary>
		bool mousedown = false;
		private bool MouseDownEx
		{
			get
			{
				return mousedown;
			}
			set
			{
				mousedown = value;
			}
		}
		
		/// <summary>
		/// Set by MouseEnter and MouseHover and cleared by MouseLeave.
		/// </summary>
		bool mouseenter = false;
		private bool MouseEnterEx
		{
			get
			{
				return mouseenter;
			}
			set
			{
				mouseenter = value;
			}
		}

		#endregion
		
		#region Button Event
		
		/// <summary>
		/// MouseUp 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseUp(object sender, MouseEventArgs e)
		{
			// Only the pressed flag is cleared, so if the pointer is still inside, ButtonChange
			// falls back to the hover image.
			MouseDownEx = false;

			ButtonChange();
		}
		
		/// <summary>
		/// MouseLeave
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseLeave(object sender, EventArgs e)
		{
			MouseEnterEx = false;
			
			ButtonChange();
		}
	
		/// <summary>
		/// MouseEnter
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseEnter(object sender, EventArgs e)
		{
			MouseEnterEx = true;
			
			ButtonChange();
		}

		/// <summary>
		/// MouseDown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseDown(object sender, MouseEventArgs e)
		{
			MouseDownEx = true;
			
			ButtonChange();
		}

		/// <summary>
		/// MouseHover
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseHover(object sender, EventArgs e)
		{
			MouseEnterEx = true;
			
			ButtonChange();
		}

		/// <summary>
		/// MouseMove
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CMTabButton_MouseMove(object sender, MouseEventArgs e)
		{
			// No flag changes here; the current state's image is simply reapplied on every move.
			ButtonChange();
		}
		
		public bool ActiveStatus
		{
			get
			{
				return _Active;
			}
			set
			{
				_Active = value;

				// Refreshing here makes a change made from code show at once.
				ButtonChange();
			}
		}

		#endregion

		#region Support Method
		
		/// <summary>
		/// ButtonChange
		/// </summary>
		private void ButtonChange()
		{
			// Priority is active, then pressed, then hover, then resting: with ActiveStatus true
			// and the mouse held down the active image still shows.
			if(ActiveStatus)
            {
				this.BackgroundImage = MouseActiveImage;
            }
			else
            {
				if(MouseDownEx)
                {
					this.BackgroundImage = MouseClickImage;
                }
				else if(MouseEnterEx)
                {
					this.BackgroundImage = MouseOverImage;
                }
				else
                {
					this.BackgroundImage = MouseOffImage;
                }
            }
		}

		#endregion
	}
}
