/*
 * Holds state for two pantographs in one dictionary keyed by their IDs and shows one entry at a
 * time as DataContext. SetFtdValue merges incoming Stromabnehmer values into the entry for the
 * event's ID, whether or not that entry is the one shown. A left click switches the shown entry
 * and sets the read-only MiddleFrameLit flag when index 1 is shown. The _lmbDown flag is set on
 * press and cleared on release, so one press counts as one switch.
 */
using System.Windows;
using System.Windows.Input;

namespace ZusiMeterGaugesLib.Gauges
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using FahrpultLib;

    [DisplayName("Baugruppe Stromabnehmer")]
    public class ComponentStromabnehmer : ComponentControl
    {
        /// <summary>
        /// Both instances live as long as the control; switching only changes which one is the
        /// DataContext.
        /// </summary>
        private readonly Dictionary<ZFtdID, Stromabnehmer> _additionalIDs = new Dictionary<ZFtdID, Stromabnehmer>
        {
            {ZFtdID.Stromabnehmer_Vorn, new Stromabnehmer()},
            {ZFtdID.Stromabnehmer_Hinten, new Stromabnehmer()}
        };

        private bool _lmbDown;
        /// <summary>
        /// Index into the dictionary's keys, either 0 or 1, used with ElementAt to pick the shown
        /// entry.
        /// </summary>
        private int _shownPantograph;

#region Template
        static ComponentStromabnehmer()
        {
            // Read-only registration: only this class, which holds the key, can set
            // MiddleFrameLit.
            _keyMiddleFrameLit = DependencyProperty.RegisterReadOnly("MiddleFrameLit", typeof(bool),
                typeof(ComponentStromabnehmer), new PropertyMetadata(false));
            MiddleFrameLitProperty = _keyMiddleFrameLit.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof (ComponentStromabnehmer),
                new FrameworkPropertyMetadata(typeof (ComponentStromabnehmer)));
        }

        public ComponentStromabnehmer()
        {
            MouseLeftButtonDown += ComponentStromabnehmer_MouseLeftButtonDown;
            MouseLeftButtonUp += (s, e) => { _lmbDown = false; };
            // Starts on the front pantograph, which matches _shownPantograph 0 and MiddleFrameLit
            // false.
            DataContext = _additionalIDs[ZFtdID.Stromabnehmer_Vorn];
        }
#endregion

        private static readonly DependencyPropertyKey _keyMiddleFrameLit;
        public static readonly DependencyProperty MiddleFrameLitProperty;

        public bool MiddleFrameLit
        {
            get { return (bool) GetValue(MiddleFrameLitProperty); }
            private set { SetValue(_keyMiddleFrameLit, value); }
        }

#region Properties
        [Browsable(false)]
        public override ZFtdID FtdID
        {
            // Returns the first key instead of a stored value. It is hidden from property browsing
            // by Browsable(false), and assignments are ignored.
            get { return _additionalIDs.Keys.ElementAt(0); }
            set { /*DUMMY*/ }
        }
#endregion

        public override IEnumerable<ZFtdID> GetAdditionalIDs()
        {
            // Both keys are returned, so the main ID is among the additional IDs here too.
            return _additionalIDs.Keys;
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            if (_additionalIDs.ContainsKey(e.ID))
            {
                var v = e.Value as Stromabnehmer;
                if (v != null)
                {
                    _additionalIDs[e.ID].Merge(v);
                }
            }
        }

        private void ComponentStromabnehmer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A second press without a release in between does nothing.
            if (!_lmbDown)
            {
                _lmbDown = true;
                // Masking with 1 wraps the index: 0 gives 1, and 1 gives 2 & 1 = 0.
                _shownPantograph = (_shownPantograph + 1) & 0x1;
                DataContext = _additionalIDs[_additionalIDs.Keys.ElementAt(_shownPantograph)];
                MiddleFrameLit = _shownPantograph == 1;
            }
        }
    }
}
