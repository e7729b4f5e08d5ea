using System.Collections.Generic;

namespace Vector.CANalyzer.Panels.Common
{
    /// <summary>
    /// A communication database: its open info string ("...DatabaseFile*&lt;path&gt;*..."), its alias and
    /// its networks.
    /// </summary>
    public class DatabaseInfo
    {
        public string DBInfoString { get; set; }

        public string Alias { get; set; }

        public List<Network> Networks { get; } = new List<Network>();

        /// <summary>
        /// A network of the database and the channel it is configured on.
        /// </summary>
        public class Network
        {
            public string Name { get; set; }

            public string Channel { get; set; }
        }
    }

    /// <summary>
    /// A diagnostic description of one ECU variant.
    /// </summary>
    public class DiagnosticDescription
    {
        public string EcuQualifier { get; set; }

        public string Variant { get; set; }

        public string Language { get; set; }

        public string Filename { get; set; }
    }

    /// <summary>
    /// The display settings a control takes over from the database of its symbol.
    /// </summary>
    public class DefaultDatabaseSettings
    {
        public bool ReadOnly { get; set; }

        public int DecimalPlaces { get; set; }

        public SymbolCategories SymbolCategory { get; set; }

        public AlarmValuesType AlarmDisplay { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Step { get; set; }

        public List<string> UnitList { get; set; }

        public bool RawValueDisplay { get; set; }
    }
}
