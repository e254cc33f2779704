/*
 * Gives readers the ParamInputFilterMap property the reader interface requires.
 */
namespace vs.com.dalbero.pdss.fesat.etl.itf
{
    using System.Collections.Generic;

    public partial class IFESAT_ETL_ReaderBase : IFESAT_ETL_Reader
    {
        public Dictionary<string, string> ParamInputFilterMap          { get; set; }
    }
}
