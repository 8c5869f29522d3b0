/*
 * Exercises the module's sort, type-filter, parent-narrowing and flag calls on the open database,
 * and checks the boolean each call returns. The constructor opens the database and clears the
 * group setting. Records from other tests stay in the database, so most checks compare only IDs a
 * test added itself, kept in order by Mine and built from chosen positions by Ids. Parent
 * narrowing persists once set, so later Add calls land under the last chosen parent.
 */
using System;
using System.Linq;
using Xunit;
using static Caller;

public unsafe class SortTests
{
    public SortTests()
    {
        Assert.True(Open());
        Module.SetGroups(W(""));
    }

    /// <summary>
    /// A 32-digit hex GUID, so names and IDs never clash with rows left by earlier tests.
    /// </summary>
    static string U() => Guid.NewGuid().ToString("N");
    static bool ByParent(char c, char p, string id, string f = "") => Module.SortByParent(T(c), T(p), W(id), W(f), true);
    static bool Flag(char c, string f, bool b) => Module.SetFlag(T(c), W(f), b);
    static string Fields(char c) => Read((b, n) => Module.GetFieldList(T(c), b, n));
    // The IDs of the list walked in order, only those in aMine.
    static string Mine(char c, string[] aMine) => string.Join(",", Walk(c, "ID").Split(';').Where(aMine.Contains));
    /// <summary>
    /// Picks entries of a by position, in the order given: Ids(a, 1, 0, 2) yields a[1],a[0],a[2].
    /// </summary>
    static string Ids(string[] a, params int[] aAt) => string.Join(",", aAt.Select(i => a[i]));

    [Fact]
    public void SortOrdersTheListByTheFieldBothWays()
    {
        string[] a = new[] { 10, 9, 100 }.Select(i => Add('A', "Name", U(), "Visits", i)).ToArray();
        Assert.True(Module.Sort(T('A'), W("Visits"), true));
        // Ascending Visits is 9, 10, 100, so positions 1, 0, 2. Text order would put 100 before 9,
        // so this shows the sort is numeric.
        Assert.Equal(Ids(a, 1, 0, 2), Mine('A', a));
        Assert.True(Module.Sort(T('A'), W("Visits"), false));
        // Descending reverses it to 100, 10, 9.
        Assert.Equal(Ids(a, 2, 0, 1), Mine('A', a));
        Assert.False(Module.Sort(T('H'), W("Regarding"), true));
    }

    [Fact]
    public void SortTypesListsOnlyThoseActivityTypes()
    {
        string[] a = new[] { 1, 2, 3 }.Select(i => Add('D', "Type", i, "Regarding", "r" + i, "StartTime", DateTime.Today.AddDays(i))).ToArray();
        // Only types 1 and 3 stay listed. Descending by Regarding gives r3 then r1, so positions
        // 2, 0, and the type 2 record drops out.
        Assert.True(Module.SortTypes(T('D'), W("1,3"), W("Regarding"), false));
        Assert.Equal(Ids(a, 2, 0), Mine('D', a));
        // An empty type list lists all three types, ascending r1, r2, r3.
        Assert.True(Module.SortTypes(T('D'), W(""), W("Regarding"), true));
        Assert.Equal(Ids(a, 0, 1, 2), Mine('D', a));
    }

    [Fact]
    public void SortByParentListsItsRecordsAndLinksNewOnesToIt()
    {
        string c1 = Add('A', "Name", U()), c2 = Add('A', "Name", U());
        Assert.True(ByParent('N', 'A', c1, "Text"));
        Add('N', "Text", "b");
        Add('N', "Text", "a");
        Assert.True(ByParent('N', 'A', c2, "Text"));
        Add('N', "Text", "c");
        // Under c2 only "c" is listed, although "a" and "b" exist under c1.
        Assert.Equal("c;", Walk('N', "Text"));
        Assert.True(ByParent('N', 'A', c1, "Text"));
        // Back under c1 the notes come out by Text as a;b, though "b" was added first.
        Assert.Equal("a;b;", Walk('N', "Text"));
    }

    [Fact]
    public void RefusedSortByParentLeavesTheHistoriesUnnarrowed()
    {
        string[] a = { Add('A', "Name", U()), Add('A', "Name", U()) };
        foreach (string c in a)
        {
            Assert.True(ByParent('D', 'A', c));
            // Each contact gets one activity, completed straight away so that it leaves a history.
            Assert.True(Module.CompleteRecordUsingCode(T('D'), W(Add('D', "Type", 1, "Regarding", U())), false, W("3")));
        }
        int iHistories = Count('H');
        Assert.False(ByParent('H', 'A', a[0]));
        Add('N', "Text", U());
        // The history count matches the count taken before the refused call, so the histories list
        // was not narrowed to one contact.
        Assert.Equal(iHistories, Count('H'));
    }

    [Fact]
    public void SetFlagTakesSortFieldListEverywhereAndSubRecordOnOpportunities()
    {
        // All ten type codes accept SortFieldList.
        foreach (char c in "ACDTGHNOMS")
            Assert.True(Flag(c, "SortFieldList", false));
        string o = Add('O', "Name", U());
        Assert.True(Flag('O', "SubRecord", true));
        try
        {
            // With SubRecord on, the list holds the product lines of the current opportunity, and
            // the new one has none yet.
            Assert.Equal(0, Count('O'));
            Add('O', "Item", "bolt");
            Assert.Equal("bolt;", Walk('O', "Item"));
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see opportunities again and not
            // product lines.
            Assert.True(Flag('O', "SubRecord", false));
        }
        // With the flag off, the opportunity that was current before is current again.
        Assert.Equal(o, Str('O', "ID"));
    }

    [Fact]
    public void GetFieldListGivesAnEntryPerFieldSortedByDisplayNameWhenAsked()
    {
        // Each entry has five newline-ended parts, and here the last part is empty. Sorting orders
        // the entries by the first part, so Budget comes before Id.
        const string Id = "Id\nID\nCharacter\nGroup\n\n", Name = "Name\nName\nCharacter\nGroup\n\n",
            Budget = "Budget\nBudget\nCurrency\nGroup\n\n", Rating = "Rating_Score\nRATING_SCORE\nDecimal\nGroup\n\n";
        string g = Fields('G'), a = Fields('A');
        // The flags are reset before any assertion runs, so a failed check cannot leave sorting on
        // for other tests.
        Flag('G', "SortFieldList", true);
        Flag('A', "SortFieldList", true);
        string gSorted = Fields('G'), aSorted = Fields('A');
        Flag('G', "SortFieldList", false);
        Flag('A', "SortFieldList", false);
        Assert.Equal(Id + Name + Budget + Rating, g);
        Assert.Equal(Budget + Id + Name + Rating, gSorted);
        Assert.StartsWith("Id\nID\n", a);
        Assert.StartsWith("Balance\nBalance\nCurrency\nContact\n\nBirthday\n", aSorted);
    }

    [Fact]
    public void UnknownTypeCodeIsFalse()
    {
        // The buffer is preset to 'x' so the test can see that a failed GetFieldList still writes
        // a zero into the first element.
        ushort* b = stackalloc ushort[8];
        b[0] = 'x';
        Assert.False(Module.Sort(T('Z'), W(""), true));
        Assert.False(Module.SortTypes(T('Z'), W(""), W(""), true));
        Assert.False(ByParent('Z', 'A', Add('A', "Name", U())));
        Assert.False(Flag('Z', "SortFieldList", true));
        Assert.False(Module.GetFieldList(T('Z'), b, 8));
        Assert.Equal(0, b[0]);
    }

    [Theory]
    [InlineData('A')]
    [InlineData('D')]
    [InlineData('N')]
    public void UnknownSortFieldIsFalse(char c)
    {
        Assert.False(Module.Sort(T(c), W("NoSuchField"), true));
        Assert.False(Module.SortTypes(T(c), W(""), W("NoSuchField"), true));
        // An empty field name is accepted, unlike an unknown one.
        Assert.True(Module.Sort(T(c), W(""), true));
    }

    [Theory]
    [InlineData('A', false)] // no record has that id
    [InlineData('G', true)]  // a contact's id named as a group
    [InlineData('Z', true)]  // unknown parent type code
    public void UnknownParentIsFalse(char p, bool bContact)
    {
        Assert.False(ByParent('N', p, bContact ? Add('A', "Name", U()) : U()));
    }

    [Theory]
    [InlineData('N', "NoSuchFlag")]
    [InlineData('O', "NoSuchFlag")]
    [InlineData('A', "SubRecord")]
    public void UnknownFlagIsFalse(char c, string f)
    {
        Assert.False(Flag(c, f, true));
    }
}
