/*
 * Tests writing records: adding, editing, cancelling, deleting, completing activities, product
 * lines and secondary contacts. It also checks that unknown fields, IDs and type codes are
 * refused. The constructor opens the database and clears the groups. Under narrows a list to one
 * contact, and later Add calls of that type land under that contact. The Int, Bool and Date
 * helpers assert that the read succeeds before they return the value.
 */
using System;
using Xunit;
using static Caller;

public unsafe class WriteTests
{
    /// <summary>
    /// Fixed bytes stored in a binary field.
    /// </summary>
    static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
    static string U() => Guid.NewGuid().ToString("N");
    static int Int(char c, string f) { int i; Assert.True(Module.GetFieldAsInt(T(c), W(f), &i)); return i; }
    static bool Bool(char c, string f) { bool b; Assert.True(Module.GetFieldAsBool(T(c), W(f), &b)); return b; }
    /// <summary>
    /// The date comes back as an OLE Automation double and is turned back into a DateTime.
    /// </summary>
    static DateTime Date(char c, string f) { double d; Assert.True(Module.GetFieldAsDate(T(c), W(f), &d)); return DateTime.FromOADate(d); }
    static bool Under(char c, string id) => Module.SortByParent(T(c), T('A'), W(id), W(""), true);

    public WriteTests()
    {
        Assert.True(Open());
        Assert.True(Module.SetGroups(W("")));
    }

    [Fact]
    public void AddedRecordIsListedAndReadsBackWhatWasSet()
    {
        int n = Count('A');
        string s = U(), id = Add('A', "Name", s, "Birthday", new DateTime(1990, 5, 17), "Visits", 7, "VIP", true, "Balance", 12.5, "Photo", Gif);
        Assert.Equal(n + 1, Count('A'));
        Assert.True(Module.MoveFirst(T('A')) && Module.MoveToRecord(T('A'), W(id)));
        Assert.Equal(s, Str('A', "Name"));
        Assert.Equal(new DateTime(1990, 5, 17), Date('A', "Birthday"));
        Assert.Equal(7, Int('A', "Visits"));
        Assert.True(Bool('A', "VIP"));
        // The decimal reads back as the string "12.5".
        Assert.Equal("12.5", Str('A', "Balance"));
        byte* cb = stackalloc byte[8192];
        int iSize = 8192;
        // iSize goes in as the buffer size and comes out as the number of bytes written. Only the
        // length and the first two bytes are checked, not equality with Gif.
        Assert.True(Module.GetFieldAsBinary(T('A'), W("Photo"), cb, &iSize));
        Assert.True(iSize > 2 && cb[0] == 0xFF && cb[1] == 0xD8);
    }

    [Fact]
    public void CancelDropsANewRecordAndUndoesEdits()
    {
        string s = U(), id = Add('A', "Name", s);
        int n = Count('A');
        Assert.True(Module.AddRecord(T('A')) && Set('A', "Name", U()));
        // Saving with false drops the unsaved new record, and the record current before it, id, is
        // current again.
        Assert.True(Module.SaveRecord(T('A'), false));
        Assert.Equal(n, Count('A'));
        Assert.Equal(id, Str('A', "ID"));
        Assert.True(Module.EditRecord(T('A')) && Set('A', "Name", U()));
        // With false the edit is discarded as well, so the old name stays.
        Assert.True(Module.SaveRecord(T('A'), false));
        Assert.Equal(s, Str('A', "Name"));
    }

    [Fact]
    public void EditChangesTheCurrentRecord()
    {
        string s = U(), id = Add('A', "Name", U(), "Visits", 1);
        int n = Count('A');
        Assert.True(Module.EditRecord(T('A')) && Set('A', "Name", s) && Set('A', "Visits", 2));
        // Saving with true commits the changes in place without adding a row.
        Assert.True(Module.SaveRecord(T('A'), true));
        Assert.Equal(n, Count('A'));
        Assert.True(Module.MoveFirst(T('A')) && Module.MoveToRecord(T('A'), W(id)));
        Assert.Equal(s, Str('A', "Name"));
        Assert.Equal(2, Int('A', "Visits"));
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void DeleteRemovesTheRecordAndWithChildrenItsNotes(bool bChildren, int iNotes)
    {
        string id = Add('A', "Name", U());
        int n = Count('A');
        Assert.True(Under('N', id));
        Add('N', "Text", U());
        Assert.True(Module.DeleteRecord(T('A'), W(id), bChildren));
        Assert.Equal(n - 1, Count('A'));
        Assert.False(Module.MoveToRecord(T('A'), W(id)));
        // The notes list stays narrowed to the deleted contact, so it holds just this note. It
        // shows 1 when children are kept and 0 when they are deleted with the contact.
        Assert.Equal(iNotes, Count('N'));
    }

    [Fact]
    public void CompletingAnActivityClearsItAndRecordsAHistoryOfTheCodesType()
    {
        string cid = Add('A', "Name", U());
        Assert.True(Under('D', cid));
        string id = Add('D', "Type", 2, "Regarding", U());
        int iHistories = Count('H');
        Assert.Equal(1, Count('D'));
        // The history takes the type named by the code, 4, not the activity's type, 2.
        Assert.True(Module.CompleteRecordUsingCode(T('D'), W(id), false, W("4")));
        Assert.Equal(0, Count('D'));
        Assert.Equal(iHistories + 1, Count('H'));
        // The new history is last, at the position that equals the old count.
        Assert.True(Module.MoveToPos(T('H'), iHistories));
        Assert.Equal(4, Int('H', "Type"));
        // The history is linked to the contact, as the activity was: it goes with the contact.
        Assert.True(Module.DeleteRecord(T('A'), W(cid), true));
        Assert.Equal(iHistories, Count('H'));
    }

    [Fact]
    public void SubRecordAddsAndWalksTheOpportunitysProductLines()
    {
        Add('O', "Name", U());
        Assert.True(Module.SetFlag(T('O'), W("SubRecord"), true));
        try
        {
            Add('O', "Item", "a", "Quantity", 2, "Price", 3.5, "ShipDate", new DateTime(2024, 1, 2), "Taxed", true);
            Add('O', "Item", "b");
            Assert.Equal(2, Count('O'));
            // Lines are walked in the order they were added, "a" and then "b". MoveNext fails past
            // the last one.
            Assert.True(Module.MoveFirst(T('O')) && Module.MoveNext(T('O')));
            Assert.Equal("b", Str('O', "Item"));
            Assert.False(Module.MoveNext(T('O')));
            Assert.True(Module.MoveFirst(T('O')));
            Assert.Equal("a", Str('O', "Item"));
            Assert.Equal(2, Int('O', "Quantity"));
            Assert.Equal("3.5", Str('O', "Price"));
            Assert.Equal(new DateTime(2024, 1, 2), Date('O', "ShipDate"));
            Assert.True(Bool('O', "Taxed"));
        }
        finally
        {
            Module.SetFlag(T('O'), W("SubRecord"), false);
        }
    }

    [Fact]
    public void SecondaryContactsAreListedOnlyUnderTheirContact()
    {
        Add('A', "Name", U());
        string s = U(), id = Add('S', "Name", s);
        // A secondary contact is listed under the contact that was current when it was added.
        Assert.Equal(s + ";", Walk('S', "Name"));
        Assert.False(Module.MoveToRecord(T('A'), W(id)));
        Add('A', "Name", U());
        // The newly added contact is current now, and it has no secondary contacts.
        Assert.Equal(0, Count('S'));
    }

    [Fact]
    public void MemosAreListedApartFromNotes()
    {
        string id = Add('A', "Name", U()), sNote = U(), sMemo = U();
        Assert.True(Under('N', id) && Under('M', id));
        Add('N', "Text", sNote);
        Add('M', "Text", sMemo);
        Assert.Equal(sNote + ";", Walk('N', "Text"));
        Assert.Equal(sMemo + ";", Walk('M', "Text"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void SettingAnUnknownFieldIsFalseAndChangesNothing(int i)
    {
        // One value of each kind. The theory picks one by index, so each Set overload is tried
        // with an unknown field.
        object[] a = { "x", DateTime.Today, 1, true, 1.5, Gif };
        string s = U();
        Add('A', "Name", s);
        Assert.True(Module.EditRecord(T('A')));
        Assert.False(Set('A', "Nope", a[i]));
        // The save still succeeds, and the name set earlier is unchanged.
        Assert.True(Module.SaveRecord(T('A'), true));
        Assert.Equal(s, Str('A', "Name"));
    }

    [Fact]
    public void UnknownTypeIdOrCodeIsFalse()
    {
        string cid = Add('A', "Name", U()), sNone = Guid.NewGuid().ToString();
        Assert.True(Under('T', cid));
        string id = Add('T', "Type", 3);
        Assert.False(Module.CompleteRecordUsingCode(T('T'), W(sNone), false, W("3")));
        // An unknown completion code fails too, and the activity stays listed.
        Assert.False(Module.CompleteRecordUsingCode(T('T'), W(id), false, W("9")));
        Assert.Equal(1, Count('T'));
        Assert.False(Module.DeleteRecord(T('A'), W(sNone), true));
        Assert.False(Module.AddRecord(T('X')));
        Assert.False(Module.EditRecord(T('X')));
        Assert.False(Module.SaveRecord(T('X'), true));
        Assert.False(Module.DeleteRecord(T('X'), W(cid), false));
    }
}
