/*
 * Tests Module's record moves and field readers through Caller's helpers. Each test opens the
 * sample database and lists every record of one kind with Begin. It then adds records whose values
 * carry a fresh GUID, so records left by earlier tests in the same process cannot match by
 * accident. Checks compare counts taken before and after the adds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using static Caller;

public unsafe class ReadTests
{
    /// <summary>
    /// Each kind code is paired with a text field that its records can be written with and read
    /// back by.
    /// </summary>
    public static TheoryData<char, string> Kinds = new TheoryData<char, string>
        { { 'A', "Name" }, { 'C', "Name" }, { 'D', "Regarding" }, { 'T', "Regarding" }, { 'G', "Name" },
          { 'H', "Regarding" }, { 'N', "Text" }, { 'O', "Name" }, { 'S', "Name" }, { 'M', "Text" } };

    /// <summary>
    /// The one date and time written to every date field. It carries hours, minutes and seconds, so
    /// a read that drops the time would fail.
    /// </summary>
    static readonly DateTime Day = new DateTime(2024, 3, 5, 14, 7, 9);

    // Open, every record of the kind listed; secondaries get a new primary contact.
    static void Begin(char c)
    {
        Assert.True(Open());
        Module.SetGroups(W(""));
        Module.Sort(T(c), W(""), true);
        // The new contact becomes the current one. Count('S') being 0 shows that the S list
        // follows that contact rather than holding every stored record.
        if (c == 'S') { Add('A'); Assert.Equal(0, Count('S')); }
    }

    // Activities are listed only with a type: D a call, T a to-do.
    static string Make(char c, string f, string v)
        => c == 'D' || c == 'T' ? Add(c, f, v, "Type", c == 'D' ? 1 : 3) : Add(c, f, v);

    [Theory, MemberData(nameof(Kinds))]
    public void WalkVisitsEveryRecordAndMovesToOne(char c, string f)
    {
        Begin(c);
        int n = Count(c);
        // The GUID prefix makes both values new to the database, so a field read after a move can
        // only match these two records.
        string u = Guid.NewGuid().ToString("N"), a = Make(c, f, u + "a"), b = Make(c, f, u + "b");
        Assert.Equal(n + 2, Count(c));
        var aWalk = new List<string>();
        // The walk is capped at n + 2 steps so a walk that never ends cannot hang. With the
        // Distinct check below, the cap proves n + 2 different records were visited.
        for (bool bOn = Module.MoveFirst(T(c)); bOn && aWalk.Count < n + 2; bOn = Module.MoveNext(T(c)))
            aWalk.Add(Str(c, "ID"));
        Assert.Equal(n + 2, aWalk.Distinct().Count());
        Assert.True(Module.MoveToRecord(T(c), W(b)));
        Assert.Equal(u + "b", Str(c, f));
        // a's index in the walk is used as its position. This checks that MoveToPos counts from
        // zero in the same order as MoveFirst and MoveNext.
        Assert.True(Module.MoveToPos(T(c), aWalk.IndexOf(a)));
        Assert.Equal(u + "a", Str(c, f));
    }

    [Theory, MemberData(nameof(Kinds))]
    public void MovesOffTheListAreFalse(char c, string f)
    {
        Begin(c);
        Make(c, f, "x");
        int n = Count(c);
        // n - 1 is the last position. From there MoveNext fails, as do position n, position -1 and
        // an ID that was never stored.
        Assert.True(Module.MoveToPos(T(c), n - 1));
        Assert.False(Module.MoveNext(T(c)));
        Assert.False(Module.MoveToPos(T(c), n));
        Assert.False(Module.MoveToPos(T(c), -1));
        Assert.False(Module.MoveToRecord(T(c), W(Guid.NewGuid().ToString())));
    }

    /// <summary>
    /// MarshalByRefObject lets the test call into a separate AppDomain. There, Module's static
    /// fields have never seen an Open.
    /// </summary>
    public class Fresh : MarshalByRefObject
    {
        public bool AnyMoves()
        {
            int n;
            // || stops at the first true, so AnyMoves is false only when every one of these calls,
            // GetCount included, returns false.
            return Module.MoveFirst(T('A')) || Module.MoveNext(T('A')) || Module.MoveToPos(T('A'), 0)
                || Module.MoveToRecord(T('A'), W("")) || Module.GetCount(T('A'), &n);
        }
    }

    [Fact]
    public void NothingMovesBeforeOpen()
    {
        // A new AppDomain has its own copies of static fields, so Opens done by other tests in
        // this process do not reach it. Unloading it in finally discards that copy.
        AppDomain d = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
        try { Assert.False(((Fresh)d.CreateInstanceAndUnwrap(typeof(Fresh).Assembly.FullName, typeof(Fresh).FullName)).AnyMoves()); }
        finally { AppDomain.Unload(d); }
    }

    [Fact]
    public void StringsGiveDatesPhonesAndTheRecordsId()
    {
        Begin('G');
        string u = Guid.NewGuid().ToString("N"), id = Add('G', "Name", u);
        // The group list has one line per group: the ID, a tab, then the name, ended by a newline.
        Assert.Contains(id + "\t" + u + "\n", Read((b, n) => Module.GetGroupList(b, n)));
        Add('A', "Phone", "+44 20 7946 0000", "Birthday", Day);
        Assert.Equal("+44 20 7946 0000", Str('A', "Phone"));
        // Dates read as strings use DateTimeToSellazaString's form, while a phone number comes
        // back exactly as it was written.
        Assert.Equal(Module.DateTimeToSellazaString(Day), Str('A', "Birthday"));
    }

    [Fact]
    public void DateIntAndBoolGiveTheStoredValues()
    {
        Begin('A');
        Add('A', "Birthday", Day, "Visits", 7, "VIP", true);
        double d; int i; bool b;
        Assert.True(Module.GetFieldAsDate(T('A'), W("Birthday"), &d));
        Assert.True(Module.GetFieldAsInt(T('A'), W("Visits"), &i));
        Assert.True(Module.GetFieldAsBool(T('A'), W("VIP"), &b));
        Assert.Equal(Day.ToOADate(), d);
        Assert.Equal(7, i);
        Assert.True(b);
    }

    [Fact]
    public void DoubleReadsGroupFieldsAndIsMinusOneElsewhere()
    {
        Begin('G');
        Add('G', "Budget", 12.5, "RATING_SCORE", 0.75);
        Add('A', "Balance", 3.5);
        double d, r, e;
        Assert.True(Module.GetFieldAsDouble(T('G'), W("Budget"), &d));
        Assert.True(Module.GetFieldAsDouble(T('G'), W("RATING_SCORE"), &r));
        // On a contact field, GetFieldAsDouble still returns true, but the value it gives is -1
        // rather than the stored 3.5.
        Assert.True(Module.GetFieldAsDouble(T('A'), W("Balance"), &e));
        Assert.Equal(new[] { 12.5, 0.75, -1 }, new[] { d, r, e });
    }

    // A contact with a 3x2 photo given as PNG.
    static void Photo()
    {
        Begin('A');
        var ms = new MemoryStream();
        // The photo is written as PNG bytes. The reader test below expects JPEG, so the stored
        // image is handed back in a different format.
        new Bitmap(3, 2).Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        Add('A', "Photo", ms.ToArray());
    }

    // The current contact's photo, read with a buffer of iSize bytes.
    static byte[] Bin(ref int iSize)
    {
        byte[] cb = new byte[iSize];
        fixed (byte* p = cb) fixed (int* s = &iSize)
            Assert.True(Module.GetFieldAsBinary(T('A'), W("Photo"), p, s));
        return cb;
    }

    [Fact]
    public void BinaryReadsAContactImageAsJpeg()
    {
        Photo();
        // 1 << 16 gives 65536 bytes, enough for the whole image. GetFieldAsBinary writes the
        // image's real size back into n, which is why n bounds the stream below.
        int n = 1 << 16;
        byte[] cb = Bin(ref n);
        // FF D8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, cb.Take(2));
        using (var bm = new Bitmap(new MemoryStream(cb, 0, n)))
            Assert.Equal(new Size(3, 2), bm.Size);
    }

    [Fact]
    public void ShortBinaryBufferGetsWhatFitsAndTheFullSize()
    {
        Photo();
        // A buffer of m = 5 bytes is too small for the image. The call still returns true, fills
        // those 5 bytes with the image's first bytes, and sets m to the full size, the same value
        // as n.
        int n = 1 << 16, m = 5;
        byte[] cb = Bin(ref n), cbShort = Bin(ref m);
        Assert.Equal(n, m);
        Assert.Equal(cb.Take(5), cbShort);
    }
}
