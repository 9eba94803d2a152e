/*
 * Gives a registered control focus when the mouse enters it, as long as its form is the active
 * form and hovering is not paused. A shared counter does the pausing: it rises while a registered
 * breaker holds focus or a registered grid is editing a cell, and falls when that ends. The last
 * hover target is remembered so RestoreFocus can return focus to it, and disposed controls drop
 * out of the lookup tables.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Sumo.Support.Conversion
{
	static class HoverFocusHelper
	{
		/// <summary>
		/// Zero means hover focus is active, and any positive value suspends it.
		/// </summary>
		static int _focuschangecounter = 0;
		static Control _lastfocused = null;
		static Dictionary<Control, Control> _controls = new Dictionary<Control, Control>();
		static HashSet<Control> _breakers = new HashSet<Control>();
		static HashSet<DataGridView> _datagridviews = new HashSet<DataGridView>();

		public static void RegisterBreaker(Control b)
		{
			if (_breakers.Contains(b)) return;
			_breakers.Add(b);
			b.GotFocus += b_GotFocus;
			b.LostFocus += b_LostFocus;
			b.Disposed += b_Disposed;
		}
		public static void UnregisterBreaker(Control b)
		{
			if (!_breakers.Contains(b)) return;
			_breakers.Remove(b);
			b.Disposed -= b_Disposed;
			b.GotFocus -= b_GotFocus;
			b.LostFocus -= b_LostFocus;

		}
		public static void RestoreFocus()
		{
			if (_lastfocused != null && _lastfocused.Visible)
				_lastfocused.Focus();
		}
		static void b_Disposed(object sender, EventArgs e)
		{
			_breakers.Remove(sender as Control);
		}

		static void b_LostFocus(object sender, EventArgs e)
		{
			--_focuschangecounter;
		}

		static void b_GotFocus(object sender, EventArgs e)
		{
			++_focuschangecounter;
		}

		public static void RegisterControl(Control c, Control tofocus = null)
		{
			if (tofocus == null) tofocus = c;

			// Registering a known control again only changes its target, so its event handlers are
			// not attached twice.
			if (_controls.ContainsKey(c))
			{
				_controls[c] = tofocus;
				return;
			}
			_controls.Add(c, tofocus);
			c.MouseEnter += c_MouseEnter;
			c.Disposed += c_Disposed;
			if (c is DataGridView)
			{
				DataGridView d = c as DataGridView;
				d.CellBeginEdit += d_CellBeginEdit;
				d.CellEndEdit += d_CellEndEdit;
				_datagridviews.Add(d);
			}

		}

		static void d_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			--_focuschangecounter;
		}

		static void d_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			++_focuschangecounter;
		}

		public static void UnregisterControl(Control c)
		{
			if (!_controls.ContainsKey(c)) return;
			_controls.Remove(c);
			c.Disposed -= c_Disposed;
			c.MouseEnter -= c_MouseEnter;
			if (_datagridviews.Contains(c))
			{
				(c as DataGridView).CellEndEdit -=d_CellEndEdit;
				(c as DataGridView).CellBeginEdit -= d_CellBeginEdit;
			}
		}

		static void c_Disposed(object sender, EventArgs e)
		{
			_controls.Remove(sender as Control);
			if (_datagridviews.Contains(sender))
			{
				_datagridviews.Remove(sender as DataGridView);
			}
		}

		static void c_MouseEnter(object sender, EventArgs e)
		{
			if (_focuschangecounter != 0) return;
			Control c = sender as Control;
			Form sender_form = c.FindForm();
			Form current_form = Form.ActiveForm;
			// Controls on an inactive form are ignored, so hovering does not take focus away from
			// another window.
			if (sender_form == current_form)
			{
				// Focus goes to the mapped target, which is the entered control itself unless
				// another control was given at registration.
				_lastfocused = _controls[c];
				_controls[c].Focus();
			}

		}
	}
}
