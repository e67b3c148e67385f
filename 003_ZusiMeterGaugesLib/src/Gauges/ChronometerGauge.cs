/*
 * Clock gauge driven by two IDs: the main FtdID carries the time as a fraction of a day, and
 * FRM_DATE, registered as an additional ID, carries an OLE Automation date. SetFtdValue splits the
 * time into Second, Minute and Hour. Each part is coerced into range, and its change callback
 * recomputes the needle angles. UpdateTimeString renders either hh:mm:ss or dd.MM.yy depending on
 * WatchDisplay, and runs after time or date updates and when WatchDisplay changes. DidLoad gives
 * the gauge a random name from a fixed list.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using FahrpultLib;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Clock showing the simulation time or date.
    /// </summary>
    [DisplayName("Uhr")]
    public class ChronometerGauge : Gauge
    {
        static ChronometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ChronometerGauge),
                new FrameworkPropertyMetadata(typeof(ChronometerGauge)));
        }

        public ChronometerGauge()
        {
            SetAdditionalIDs(_ids);
        }


        /// <summary>
        /// Parody brand names, one of which is picked as gauge name.
        /// </summary>
        private static string[] _gaugeNameParodies = new string[] {
            "Pateck Fielipp",
            "A.Kurze & Enkel",
            "Groibel Forsei",
            "Brägätt",
            "Rohlecks",
            "Odemahr Pigätt",
            "Wascherong Konstantin",
            "Kahtjee",
            "Glaslaube Kopie",
            "Roschee Dübys",
            "Fielipp Düfuhr",
            "Ärohwatsch",
            "Hund & Pferd",

            // Schürzenjäger-Kollektion
            "Blangpehn",
            "Schoppart",
            "Edocks",
            "Altpaul",
            "Moriess Lakroa"
            };

        /// <summary>
        /// All additional IDs used by this gauge.
        /// </summary>
        private static ZFtdID[] _ids = {  ZFtdID.FRM_TIME, ZFtdID.FRM_DATE, };

        /*
         * Stunden-Zeiger (595)
         */

        private static readonly DependencyPropertyKey _keyNeedlePosHour =
            DependencyProperty.RegisterReadOnly("NeedlePosHour", typeof(double), typeof(ChronometerGauge),
            new PropertyMetadata(0d));

        /// <summary>
        /// Public read-only handle: outside code can read and bind NeedlePosHour, but only this
        /// class can set it through the private key.
        /// </summary>
        public static readonly DependencyProperty NeedlePosHourProperty = _keyNeedlePosHour.DependencyProperty;

        /// <summary>
        /// Angle of hour needle in degrees.
        /// </summary>
        public double NeedlePosHour { get { return (double)GetValue(NeedlePosHourProperty); } private set { SetValue(_keyNeedlePosHour, value); } }

        /*
         * Minuten-Zeiger (594)
         */

        private static readonly DependencyPropertyKey _keyNeedlePosMinute =
            DependencyProperty.RegisterReadOnly("NeedlePosMinute", typeof(double), typeof(ChronometerGauge),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty NeedlePosMinuteProperty = _keyNeedlePosMinute.DependencyProperty;

        /// <summary>
        /// Angle of minute needle in degrees.
        /// </summary>
        public double NeedlePosMinute { get { return (double)GetValue(NeedlePosMinuteProperty); } private set { SetValue(_keyNeedlePosMinute, value); } }

        /*
         * Hour needle color (586)
         */

        public static readonly DependencyProperty NeedleColorHourProperty =
            DependencyProperty.Register("NeedleColorHour", typeof(Brush), typeof(ChronometerGauge),
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Color of hour needle (<see cref="NeedlePosHour"/>).
        /// </summary>
        public Brush NeedleColorHour { get { return (Brush)GetValue(NeedleColorHourProperty); } set { SetValue(NeedleColorHourProperty, value); } }

        /*
         * Minute needle color (587)
         */

        public static readonly DependencyProperty NeedleColorMinuteProperty =
            DependencyProperty.Register("NeedleColorMinute", typeof(Brush), typeof(ChronometerGauge),
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Color of minute needle (<see cref="NeedlePosMinute"/>).
        /// </summary>
        public Brush NeedleColorMinute { get { return (Brush)GetValue(NeedleColorMinuteProperty); } set { SetValue(NeedleColorMinuteProperty, value); } }

        /*
         * Stunde (591)
         */

        public static readonly DependencyProperty HourProperty =
            DependencyProperty.Register("Hour", typeof(double), typeof(ChronometerGauge),
            new PropertyMetadata(0d, OnHourChanged, OnCoerceHour));

        /// <summary>
        /// Hour value (0-23).
        /// </summary>
        [Category("Uhr")]
        public double Hour { get { return (double)GetValue(HourProperty); } set { SetValue(HourProperty, value); } }

        /*
         * Minute (593)
         */

        public static readonly DependencyProperty MinuteProperty =
            DependencyProperty.Register("Minute", typeof(double), typeof(ChronometerGauge),
            new PropertyMetadata(0d, OnMinuteChanged, OnCoerceMinute));

        /// <summary>
        /// Minute value (0-59).
        /// </summary>
        [Category("Uhr")]
        public double Minute { get { return (double)GetValue(MinuteProperty); } set { SetValue(MinuteProperty, value); } }

        /*
         * Sekunde (592)
         */

        public static readonly DependencyProperty SecondProperty =
            DependencyProperty.Register("Second", typeof(double), typeof(ChronometerGauge),
            new PropertyMetadata(0d, OnSecondChanged, OnCoerceSecond));

        /// <summary>
        /// Second value (0-59).
        /// </summary>
        [Category("Uhr")]
        public double Second { get { return (double)GetValue(SecondProperty); } set { SetValue(SecondProperty, value); } }

        /*
         * Date (75) as String
         */

        private static readonly DependencyPropertyKey _keyTimeString =
            DependencyProperty.RegisterReadOnly("TimeString", typeof(string), typeof(ChronometerGauge),
            new PropertyMetadata("30.12.99"));

        /// <summary>
        /// Outside code can only read this. Within the class UpdateTimeString writes it, and the
        /// default text stays until the first time, date or mode update.
        /// </summary>
        public static readonly DependencyProperty TimeStringProperty = _keyTimeString.DependencyProperty;

        /// <summary>
        /// Converted Date String depending on selected format
        /// </summary>
        public string TimeString { get { return (string)GetValue(TimeStringProperty); } protected set { SetValue(_keyTimeString, value); } }

        /*
         * Display this instrument as Time or Date? (175)
         */

        public static readonly DependencyProperty WatchDisplayProperty =
            DependencyProperty.Register("WatchDisplay", typeof(WatchDisplayType), typeof(ChronometerGauge),
            new PropertyMetadata(WatchDisplayType.Date, OnWatchDisplayChanged));

        /// <summary>
        /// Display as Date or time?
        /// </summary>
        [Category("Uhr")]
        public WatchDisplayType WatchDisplay { get { return (WatchDisplayType)GetValue(WatchDisplayProperty); } set { SetValue(WatchDisplayProperty, value); } }

        /*
         * Implementation.
         */

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            // Runs first so Value already holds the new reading when the time branch splits it.
            base.SetFtdValue(e);

            if (e.ID == FtdID) // this is for the time
            {
                // Value is a fraction of a day, scaled to whole seconds with truncation. For
                // example, about 0.52426 gives 45296 s; then 45296 % 60 = 56 s, 754 % 60 = 34 min
                // and 12 % 24 = 12 h, which is 12:34:56. Second, then Minute, then Hour are set,
                // and each change callback fires only when that part actually changes.
                int value = (int)(Value * 24 * 3600); // from Zusi

                // hh:mm:ss

                Second = value % 60;
                value /= 60;
                Minute = value % 60;
                value /= 60;
                // Wraps past 24 hours, so a Value of 1.0 shows 00:00:00.
                Hour = value % 24;

                // OnValueChanged ran inside base.SetFtdValue, before the parts above were set.
                UpdateTimeString();
            }
            else if (e.ID == ZFtdID.FRM_DATE)
            {
                // A date update only rerenders the text; the needles stay as they are.
                UpdateTimeString();
            }
        }
        public override void DidLoad()
        {
            base.DidLoad();

            // Next's upper bound is exclusive, so every entry can be picked; the name is drawn
            // again each time DidLoad runs.
            Random r = new Random();
            this.GaugeName = _gaugeNameParodies[r.Next(0, _gaugeNameParodies.Length)];
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // In Date mode the text depends only on FRM_DATE, so time changes leave it alone.
            if (this.WatchDisplay == WatchDisplayType.Date)
                return;

            UpdateTimeString();
        }

        private void UpdateTimeString()
        {
            // Every mode other than Date shows the time. D2 pads each part, so 7, 5 and 3 render
            // as 07:05:03.
            if (this.WatchDisplay != WatchDisplayType.Date)
            {
                this.TimeString = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)this.Hour, (int)this.Minute, (int)this.Second);
                return;
            }

            // FRM_DATE holds an OLE Automation date; FromOADate throws ArgumentException for
            // values outside the range DateTime supports.
            DateTime dt = DateTime.FromOADate(_additionalIDs[ZFtdID.FRM_DATE]);

            // The dots are literal characters, giving a two-digit day, month and year.
            this.TimeString = dt.ToString("dd.MM.yy");
        }

        /// <summary>
        /// WPF runs coercion before OnHourChanged, which then receives the coerced value. Unboxing
        /// to double and casting to int truncates toward zero, so 23.9 becomes 23.
        /// </summary>
        private static object OnCoerceHour(DependencyObject d, object baseValue)
        {
            int hour = (int)(double)baseValue;
            return (d as ChronometerGauge).OnCoerceHour(hour);
        }

        private static object OnCoerceMinute(DependencyObject d, object baseValue)
        {
            int minute = (int)(double)baseValue;
            return (d as ChronometerGauge).OnCoerceMinute(minute);
        }

        private static object OnCoerceSecond(DependencyObject d, object baseValue)
        {
            int second = (int)(double)baseValue;
            return (d as ChronometerGauge).OnCoerceSecond(second);
        }

        private object OnCoerceHour(int baseValue)
        {
            // C# % keeps the dividend's sign: 25 becomes 1 and 47 becomes 23, while -1 stays -1.
            return (double)(baseValue % 24);
        }

        private object OnCoerceMinute(int baseValue)
        {
            // 60 becomes 0 and 75 becomes 15; OnCoerceSecond applies the same rule.
            return (double)(baseValue % 60);
        }

        private object OnCoerceSecond(int baseValue)
        {
            return (double)(baseValue % 60);
        }

        /// <summary>
        /// These static callbacks, required by the property metadata, forward to the instance
        /// methods below.
        /// </summary>
        private static void OnHourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChronometerGauge).OnHourChanged((double)e.NewValue);
        }

        private static void OnMinuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChronometerGauge).OnMinuteChanged((double)e.NewValue);
        }

        private static void OnSecondChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChronometerGauge).OnSecondChanged((double)e.NewValue);
        }

        private void OnHourChanged(double value)
        {
            // The angle uses a 12-hour dial: 30° per hour, 0.5° per minute and 1/120° per second.
            // For example, 14:30:00 gives hour12 = 2 and 2*30 + 30*0.5 = 75°.
            double hour12 = ((int)value) % 12;

            NeedlePosHour = hour12 * 30 + this.Minute * 0.5 + this.Second / 120;
        }

        private void OnMinuteChanged(double value)
        {
            // 6° per minute plus 0.1° per second, e.g. 15 min 30 s gives 90 + 3 = 93°.
            NeedlePosMinute = value * 6 + this.Second * 0.1;
            // The hour needle moves with the minutes too, also when the hour stays the same.
            OnHourChanged(this.Hour);
        }

        private void OnSecondChanged(double value)
        {
            // The second hand uses the base NeedlePos at 6° per second, e.g. 45 s gives 270°.
            this.NeedlePos = value * 6;

            // The minute and hour angles are also recomputed here, since their own callbacks do
            // not fire when only the second changes.
            NeedlePosMinute = this.Minute * 6 + value * 0.1;
            NeedlePosHour = this.Hour * 30 + this.Minute * 0.5 + value / 120;
        }

        private static void OnWatchDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChronometerGauge).OnWatchDisplayChanged((WatchDisplayType)e.NewValue);
        }

        private void OnWatchDisplayChanged(WatchDisplayType value)
        {
            // Rerenders at once, so a mode switch shows without waiting for the next time or date
            // value.
            UpdateTimeString();
        }
    }
}
