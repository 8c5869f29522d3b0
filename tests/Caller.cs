using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Module keeps one framework for the process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Calls the Module exports as the native caller does: wide strings, buffers and type codes.
public static unsafe class Caller
{
    public static readonly string Database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.actdb");

    public delegate bool Fill(ushort* szRes, int iLen);

    // A NUL-terminated wide string the caller owns (left for the process to free).
    public static ushort* W(string s) => (ushort*)Marshal.StringToHGlobalUni(s);

    public static sbyte T(char cType) => (sbyte)cType;

    public static bool Open(string sDatabase = null, string sUser = "chris", string sPassword = "secret")
        => Module.Open(W(sDatabase ?? Database), W(sUser), W(sPassword));

    public static string Read(Fill pFill)
    {
        ushort* szRes = stackalloc ushort[8192];
        Assert.True(pFill(szRes, 8192));
        return new string((char*)szRes);
    }

    public static string Str(char cType, string sField) => Read((b, n) => Module.GetFieldAsString(T(cType), W(sField), b, n));

    public static int Count(char cType)
    {
        int iCount;
        Module.GetCount(T(cType), &iCount);
        return iCount;
    }

    // Sets a field through the export that fits the value's type.
    public static bool Set(char cType, string sField, object pValue)
    {
        switch (pValue)
        {
            case string s: return Module.SetStringField(T(cType), W(sField), W(s));
            case DateTime d: return Module.SetDateField(T(cType), W(sField), d.ToOADate());
            case int i: return Module.SetIntField(T(cType), W(sField), i);
            case bool b: return Module.SetBoolField(T(cType), W(sField), b);
            case double d: return Module.SetDoubleField(T(cType), W(sField), d);
            default:
                byte[] cb = (byte[])pValue;
                fixed (byte* p = cb) return Module.SetBinaryField(T(cType), W(sField), p, cb.Length);
        }
    }

    // AddRecord, the fields as name and value pairs, SaveRecord(true); returns the new record's ID.
    public static string Add(char cType, params object[] aFields)
    {
        Assert.True(Module.AddRecord(T(cType)));
        for (int i = 0; i < aFields.Length; i += 2)
            Assert.True(Set(cType, (string)aFields[i], aFields[i + 1]));
        Assert.True(Module.SaveRecord(T(cType), true));
        return Str(cType, "ID");
    }

    // The values of one field over the table's list, walked with MoveFirst and MoveNext.
    public static string Walk(char cType, string sField)
    {
        string sRet = "";
        for (bool bOn = Module.MoveFirst(T(cType)); bOn; bOn = Module.MoveNext(T(cType)))
            sRet += Str(cType, sField) + ";";
        return sRet;
    }
}
