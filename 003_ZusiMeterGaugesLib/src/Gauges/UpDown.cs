/*
 * Turns a held mouse button into a stream of Tick events, the left button meaning upwards and the
 * right button meaning downwards. A press creates and starts a DispatcherTimer, captures the mouse
 * and raises one Tick straight away. The timer then raises another Tick every interval until
 * either button is released. _timer doubles as the "pressed" flag, so only one press at a time
 * drives the repeat.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZusiMeterGaugesLib.Extensions;

namespace ZusiMeterGaugesLib.Gauges {
	public class UpDown : Control {
		static UpDown() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(typeof(UpDown)));
		}

		public UpDown() {
			MouseLeftButtonDown += UpDown_MouseLeftButtonDown;
			MouseLeftButtonUp += UpDown_MouseUp;
			MouseRightButtonDown += UpDown_MouseRightButtonDown;
			MouseRightButtonUp += UpDown_MouseUp;
		}

		public event PlusMinusKnobEventHandler Tick;

		private void OnTick() {
			Tick?.Invoke(this, new PlusMinusKnobEventArgs(this._upwards));
		}

		private const int _interval = 500;
		private DispatcherTimer _timer;

		private void Timer_Tick(object sender, EventArgs e) {
			this.OnTick();
		}

		/// <summary>
		/// Releasing either button stops the repeat, also outside the control, which holds the
		/// mouse while pressed; clearing the timer lets the next press start a new one.
		/// </summary>
		private void UpDown_MouseUp(object sender, MouseButtonEventArgs e) {
			if(this._timer != null) {
				this._timer.Stop();
				this._timer = null;
				this.ReleaseMouseCapture();
			}
		}

		private void UpDown_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			// While a timer exists, any further press is ignored, so the direction chosen by the
			// first button stays until release.
			if(this._timer == null) {
				this._timer = new DispatcherTimer {
					Interval = new TimeSpan(_interval.MillisecondsToTicks())
				};
				this._timer.Tick += this.Timer_Tick;
				// The direction is set before the first OnTick so that the immediate event and
				// every repeated event carry it.
				this._upwards = false;
				this._timer.Start();
				this.CaptureMouse();
				// The immediate tick means a short click still gives exactly one step before the
				// timer's first tick.
				this.OnTick();
			}
		}

		private bool _upwards;

		private void UpDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if(this._timer == null) {
				this._timer = new DispatcherTimer {
					Interval = new TimeSpan(_interval.MillisecondsToTicks())
				};
				this._timer.Tick += this.Timer_Tick;
				this._upwards = true;
				this._timer.Start();
				this.CaptureMouse();
				this.OnTick();
			}
		}
	}
}
