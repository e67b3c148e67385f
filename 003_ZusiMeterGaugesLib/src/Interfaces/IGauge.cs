using System.Collections.Generic;
using FahrpultLib;

namespace ZusiMeterGaugesLib.Interfaces
{
    /// <summary>
    /// An instrument fed with driver cab values: the ids it wants and the callbacks that deliver
    /// them.
    /// </summary>
    public interface IGauge
    {
        ZFtdID FtdID { get; set; }

        string GaugeName { get; }

        void SetFtdValue(DriverCabEventArgs e);

        void SetProgValue(ProgramDataEventArgs e);

        /// <summary>
        /// The ids besides FtdID whose values the instrument needs.
        /// </summary>
        IEnumerable<ZFtdID> GetAdditionalIDs();

        IEnumerable<ZProgID> GetProgIDs();

        /// <summary>
        /// Runs on Loaded and announces the instrument to the hosting program.
        /// </summary>
        void DidLoad();
    }
}
