using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// flowmeter
    /// </summary>
    [DisplayName("Flowmeter")]
    public class FlowmeterGaugeA : Gauge
    {
        #region Fields (1)

        // Fields for ids needed by this Gauge
        private static ZFtdID[] _ids =
        {
            ZFtdID.FCUFunction1,
            ZFtdID.FCUFailActivationStatus,
            ZFtdID.BalancePressure1Status,
            ZFtdID.BalancePressure2Status,
            ZFtdID.ISOLVStautus,
            ZFtdID.PZ35Status
        };

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Listens to FCU, balance pressure, ISOLV and PZ35 status IDs. It shares the display name
        /// "Flowmeter" with FlowmeterGaugeB, so only the type name tells them apart.
        /// </summary>
        static FlowmeterGaugeA()
        {
            // Without this override WPF would look up the base Gauge style instead of a style
            // keyed by FlowmeterGaugeA.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowmeterGaugeA), new FrameworkPropertyMetadata(typeof(FlowmeterGaugeA)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowmeterGaugeA"/> class.
        /// </summary>
        public FlowmeterGaugeA()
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

    /// <summary>
    /// flowmeter
    /// </summary>
    [DisplayName("Flowmeter")]
    public class FlowmeterGaugeB : Gauge
    {
        #region Fields (1)

        // Fields for ids needed by this Gauge
        private static ZFtdID[] _ids =
        {
            ZFtdID.ZugsammelschieneMitBremse,
            ZFtdID.ZugsammelschieneOhneBremse 
        };

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Listens only to the two Zugsammelschiene IDs. UpdateValue ignores any other ID.
        /// </summary>
        static FlowmeterGaugeB()
        {
            // Gives this type its own theme style key, separate from FlowmeterGaugeA even though
            // both show as "Flowmeter".
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowmeterGaugeB), new FrameworkPropertyMetadata(typeof(FlowmeterGaugeB)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowmeterGaugeB"/> class.
        /// </summary>
        public FlowmeterGaugeB()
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
