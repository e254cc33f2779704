/*
 * Names raw data source kinds; Perform switches on this value.
 */
namespace vs.com.dalbero.pdss.skytiger.etl
{
    public enum RAW_DATA_SOURCE_TYPE
    {
        SHARP_CS
    };

}
