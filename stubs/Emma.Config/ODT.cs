// Stand-in for the outside Emma.Config library: the Oracle parameter types, with every spelling
// the project uses (C# names are case-sensitive, so each spelling is its own member).
namespace Emma.Config
{
    public enum ODT
    {
        RefCursor, REFCURSOR, refcursor, REF_CURSOR, Cursor, CURSOR,
        Varchar2, VARCHAR2, VARCHAR, VarChar, Varchar, varchar, NVARCHAR, NVARCHAR2, String, TEXT, Text, Char,
        Number, NUMBER, number, Int32, INT32, INT, INTEGER, Integer, Decimal, Float, Generic, Bit,
        Date, DATE, date, DATETIME, DateTime,
        Timestamp, TimeStamp, timestamp
    }
}
