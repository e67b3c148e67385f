/*
 * Shows train influence state: one TrainInfluence instance is the DataContext, and SetFtdValue
 * merges matching incoming values into it. The instance's PropertyChanged event drives
 * UpdateFlashingLights whenever IndusiRunningData changes. That method derives read-only flash
 * flags for the upper, middle and lower lamps and the 1000 Hz lamp, and links the three
 * ControlLamp template parts through their DependentLamp property. OnApplyTemplate fetches those
 * lamps and an optional border whose click toggles IsAnalogue. The lamp fields stay null until a
 * template is applied, so every lamp access is null-checked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib.Utils;
using static SolnetroLib.Utilities.ControlTemplateEx;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Baugruppe Zugbeeinflussung")]
    [TemplatePart(Name = "PART_Brd", Type = typeof (Border))]
    [TemplatePart(Name = "PART_ZAU", Type = typeof (ControlLamp))]
    [TemplatePart(Name = "PART_ZAM", Type = typeof (ControlLamp))]
    [TemplatePart(Name = "PART_ZAO", Type = typeof (ControlLamp))]
    public class ComponentZugbeeinflussungA : ComponentControl
    {
        /// <summary>
        /// Subscribed to in the constructor and never replaced, so the single PropertyChanged
        /// subscription always refers to the bound object.
        /// </summary>
        private readonly TrainInfluence _zugbeeinflussung = new TrainInfluence();
        /// <summary>
        /// These four fields are filled by OnApplyTemplate and are null before that.
        /// </summary>
        private Border _brd;
        private ControlLamp _clZAU;
        private ControlLamp _clZAM;
        private ControlLamp _clZAO;

        #region Template

        static ComponentZugbeeinflussungA()
        {
            FtdIDProperty = DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ComponentZugbeeinflussungA),
                new PropertyMetadata(ZFtdID.Zugbeeinflussung));
            IsAnalogueProperty = DependencyProperty.Register("IsAnalogue", typeof(bool),
                typeof(ComponentZugbeeinflussungA),
                new PropertyMetadata(false));
            // Each flash flag is registered read-only, so only this class can set it through its
            // private key, while bindings read the public property.
            _keyLmFlashU = DependencyProperty.RegisterReadOnly("LmFlashU", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlashUProperty = _keyLmFlashU.DependencyProperty;
            _keyLmFlashM = DependencyProperty.RegisterReadOnly("LmFlashM", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlashMProperty = _keyLmFlashM.DependencyProperty;
            _keyLmFlashO = DependencyProperty.RegisterReadOnly("LmFlashO", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlashOProperty = _keyLmFlashO.DependencyProperty;
            _keyLmFlashBefehl = DependencyProperty.RegisterReadOnly("LmFlashBefehl", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlashBefehlProperty = _keyLmFlashBefehl.DependencyProperty;
            _keyLmFlash500Hz = DependencyProperty.RegisterReadOnly("LmFlash500Hz", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlash500HzProperty = _keyLmFlash500Hz.DependencyProperty;
            _keyLmFlash1000Hz = DependencyProperty.RegisterReadOnly("LmFlash1000Hz", typeof(bool),
                typeof(ComponentZugbeeinflussungA), new PropertyMetadata(false));
            LmFlash1000HzProperty = _keyLmFlash1000Hz.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentZugbeeinflussungA),
                new FrameworkPropertyMetadata(typeof(ComponentZugbeeinflussungA)));
        }

        public ComponentZugbeeinflussungA()
        {
            DataContext = _zugbeeinflussung;
            // The handler is attached once per instance; from then on, any merge that raises a
            // change of IndusiRunningData updates the flash flags.
            _zugbeeinflussung.PropertyChanged += Zugbeeinflussung_PropertyChanged;
        }

        #endregion

        public static DependencyProperty FtdIDProperty;

        public static DependencyProperty IsAnalogueProperty;

        private static readonly DependencyPropertyKey _keyLmFlashU;
        public static DependencyProperty LmFlashUProperty;

        private static readonly DependencyPropertyKey _keyLmFlashM;
        public static DependencyProperty LmFlashMProperty;

        private static readonly DependencyPropertyKey _keyLmFlashO;
        public static DependencyProperty LmFlashOProperty;

        private static readonly DependencyPropertyKey _keyLmFlashBefehl;
        public static DependencyProperty LmFlashBefehlProperty;

        private static readonly DependencyPropertyKey _keyLmFlash500Hz;
        public static DependencyProperty LmFlash500HzProperty;

        private static readonly DependencyPropertyKey _keyLmFlash1000Hz;
        public static DependencyProperty LmFlash1000HzProperty;

        #region Properties
        [Category("Component")]
        public override ZFtdID FtdID
        {
            get { return (ZFtdID) GetValue(FtdIDProperty); }
            set { SetValue(FtdIDProperty, value); }
        }
        /// <summary>
        /// Toggled by each left-button release on PART_Brd.
        /// </summary>
        [Category("Component")]
        public bool IsAnalogue
        {
            get { return (bool) GetValue(IsAnalogueProperty); }
            set { SetValue(IsAnalogueProperty, value);}
        }

        public bool LmFlashU {
            get { return (bool)GetValue(LmFlashUProperty); }
            private set { SetValue(_keyLmFlashU, value);}
        }

        public bool LmFlashM {
            get { return (bool) GetValue(LmFlashMProperty); }
            private set { SetValue(_keyLmFlashM, value);}
        }

        public bool LmFlashO {
            get { return (bool) GetValue(LmFlashOProperty); }
            private set { SetValue(_keyLmFlashO, value);}
        }

        public bool LmFlashBefehl {
            get { return (bool) GetValue(LmFlashBefehlProperty); }
            private set { SetValue(_keyLmFlashBefehl, value);}
        }

        public bool LmFlash500Hz {
            get { return (bool) GetValue(LmFlash500HzProperty); }
            private set { SetValue(_keyLmFlash500Hz, value);}
        }

        public bool LmFlash1000Hz {
            get { return (bool) GetValue(LmFlash1000HzProperty); }
            private set { SetValue(_keyLmFlash1000Hz, value);}
        }
        #endregion

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            if (e.ID == FtdID)
            {
                var v = e.Value as TrainInfluence;
                if (v != null)
                {
                    _zugbeeinflussung.Merge(v);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template is null until a control template is assigned, and then nothing is looked
            // up.
            if (Template != null)
            {
                // PART_Brd is optional: the as cast yields null when it is missing or of another
                // type, and the click toggle is then not wired.
                _brd = Template.FindName("PART_Brd", this) as Border;
                if (_brd != null)
                {
                    // A new handler is added every time the template is applied to this control.
                    _brd.MouseLeftButtonUp += (s, e) =>
                    {
                        IsAnalogue = !IsAnalogue;
                        AppHelper.BringZusiToFront();
                    };
                }
                // The three lamps are looked up through FindMandatoryTemplatePart, matching the
                // TemplatePart attributes on the class.
                _clZAM = FindMandatoryTemplatePart<ControlLamp>(Template, "PART_ZAM", this);
                _clZAO = FindMandatoryTemplatePart<ControlLamp>(Template, "PART_ZAO", this);
                _clZAU = FindMandatoryTemplatePart<ControlLamp>(Template, "PART_ZAU", this);
            }
        }

        private void Zugbeeinflussung_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof gives "IndusiRunningData", so changes to other properties of the merged
            // object do not touch the lamps.
            if (e.PropertyName == nameof(_zugbeeinflussung.IndusiRunningData))
            {
                UpdateFlashingLights();
            }
        }

        private void UpdateFlashingLights()
        {
            IndusiRunningData data = _zugbeeinflussung.IndusiRunningData;
            // With no running data, every flag and lamp link keeps its last value.
            if (data != null)
            {
                // Recomputed on every update from Status alone, independent of Info: true for
                // Betrieb1000 or Warnung1000, false otherwise.
                LmFlash1000Hz = data.Status == StatusTrainInfluence.Betrieb1000 ||
                                data.Status == StatusTrainInfluence.Warnung1000;

                // For the three Haupttakt pictures, only the first lamp that is on, in the order
                // LMU, LMM, LMO, is handled. Its flash flag is set to true; the other flags are
                // not touched here and keep their earlier values.
                if (data.Info == Melderbild.HaupttaktYellow ||
                           data.Info == Melderbild.HaupttaktGreen ||
                           data.Info == Melderbild.HaupttaktYellowFlashing)
                {
                    if (data.LMU)
                    {
                            if (_clZAU != null)
                            {
                                // The links formed here are ZAU to ZAM, ZAM to ZAU and ZAO to ZAM,
                                // depending on which lamp is on.
                                _clZAU.DependentLamp = _clZAM;
                            }
                            LmFlashU = true;
                    }
                    else if (data.LMM)
                    {
                            if (_clZAM != null)
                            {
                                _clZAM.DependentLamp = _clZAU;
                            }
                            LmFlashM = true;
                    }
                    else if (data.LMO)
                    {
                            if (_clZAO != null)
                            {
                                _clZAO.DependentLamp = _clZAM;
                            }
                            LmFlashO = true;
                    }
                }
                else
                {
                    // Outside the Haupttakt pictures, all DependentLamp links are cleared before
                    // the flags are recomputed.
                    if (_clZAU != null)
                    {
                        _clZAU.DependentLamp = null;
                    }

                    if (_clZAM != null)
                    {
                        _clZAM.DependentLamp = null;
                    }

                    if (_clZAO != null)
                    {
                        _clZAO.DependentLamp = null;
                    }

                    // Example: LM1000Hz true, Info Off, LMO true, LMM and LMU false gives LmFlashO
                    // true and the other two false. With LM1000Hz false, or Info neither Off nor
                    // VorsichtFahrt, all three become false.
                    var isGuardedSection = data.LM1000Hz && (data.Info == Melderbild.Off || data.Info == Melderbild.VorsichtFahrt);
                      LmFlashO = data.LMO && isGuardedSection;
                      LmFlashM = data.LMM && isGuardedSection;
                      LmFlashU = data.LMU && isGuardedSection;
                }
            }
        }
    }
}
