using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Gauge fed by the nine Barkraft IDs below. UpdateValue copies the stored value of whichever
    /// registered ID it is given into Value, so the ID updated last decides what is shown.
    /// </summary>
    [DisplayName("Dynamometer")]
    public class DynamometerGauge : Gauge
    {
        #region Fields (1) 

        // Fields for ids needed by this Gauge
        private static ZFtdID[] _ids =
        {
            ZFtdID.BarkraftLinks,
            ZFtdID.BarkraftLinksFarbe,
            ZFtdID.BarkraftRechts,
            ZFtdID.BarkraftRechtsFarbe,
            ZFtdID.BarkraftZusatz,
            ZFtdID.BarkraftZusatzFarbe,
            ZFtdID.BarkraftMax,
            ZFtdID.BarkraftMaxFarbe,
            ZFtdID.BarkraftMitte
        };

        #endregion Fields 

        #region Constructors (2) 

        static DynamometerGauge()
        {
            // Overriding the default style key makes WPF look up a theme style keyed by this type
            // rather than the base Gauge style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DynamometerGauge), new FrameworkPropertyMetadata(typeof(DynamometerGauge)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamometerGauge"/> class.
        /// </summary>
        public DynamometerGauge()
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
