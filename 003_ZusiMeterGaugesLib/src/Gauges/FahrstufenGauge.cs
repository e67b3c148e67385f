using FahrpultLib;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// FahrstufenGauge
    /// </summary>
    [System.ComponentModel.DisplayName("Fahrstufe")]
    public class FahrstufenGauge : Gauge
    {
        #region Fields (1) 

        // Fields for ids needed by this Gauge
        private static ZFtdID[] _ids =
        {
            ZFtdID.Fahrstufe,
            ZFtdID.Vielfachsteuerung
        };

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Runs once for the type, before any instance exists, so the style key is in place when
        /// the first control is templated.
        /// </summary>
        static FahrstufenGauge()
        {
            // FahrschalterGauge sets no style key of its own, so it inherits this one and shares
            // this theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FahrstufenGauge), new FrameworkPropertyMetadata(typeof(FahrstufenGauge)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FahrstufenGauge"/> class.
        /// </summary>
        public FahrstufenGauge()
            : base()
        {
            // Set additional IDs for this meter
            this.SetAdditionalIDs(_ids);
        }

        #endregion Constructors 
        #region Methods (1) 

        // Public Methods (1) 

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public void UpdateValue(ZFtdID id)
        {
            // Test if the ZFtdID is registered
            if (_additionalIDs.ContainsKey(id))
            {
                // set the value
                this.Value = _additionalIDs[id];
            }
        }

        #endregion Methods 
    }
}
