/*
 * Tests the user and group calls. The user list gives display or login names, and a user's ID can
 * be looked up by either. The group calls set which groups restrict the listings of contacts,
 * companies and opportunities, and which group is current for each type. Each test that sets
 * groups clears them again at the end, and the constructor clears them as well, so other tests see
 * every record.
 */
using System;
using Xunit;
using static Caller;

public unsafe class UserGroupTests
{
    public UserGroupTests() { Assert.True(Open()); Module.SetGroups(W("")); }

    static string U() => Guid.NewGuid().ToString("N");
    static string Group() => Add('G', "Name", U());
    static string UserId(string s) => Read((b, n) => Module.GetUserId(W(s), b, n));
    /// <summary>
    /// Returns the current group index when bIndex is true, else the group count. Both give -1 for
    /// a type that has no groups.
    /// </summary>
    static int Get(char cType, bool bIndex)
    {
        int i;
        Assert.True(bIndex ? Module.GetCurrentGroupIndex(T(cType), &i) : Module.GetGroupCount(T(cType), &i));
        return i;
    }

    [Fact]
    public void UserListGivesDisplayOrLoginNames()
    {
        Assert.Equal("Chris Admin\nPat Sales\n", Read((b, n) => Module.GetUserList(b, n)));
        // Passing true gives login names instead of display names.
        Assert.Equal("chris\npat\n", Read((b, n) => Module.GetUserList2(b, n, true)));
    }

    [Fact]
    public void UserIdIsFoundByDisplayOrLoginName()
    {
        string sId = UserId("Chris Admin");
        Assert.True(Guid.TryParse(sId, out _));
        Assert.Equal(sId, UserId("chris"));
        Assert.NotEqual(sId, UserId("pat"));
        // An unknown name gives an empty string, not a failure.
        Assert.Equal("", UserId("nobody"));
    }

    [Fact]
    public void OpportunityManagerIsTheUserWhoMadeIt()
    {
        string sChris = Add('O', "Name", U());
        Assert.Equal(UserId("chris"), Str('O', "Manager"));
        // Logs on as pat. A record's manager is whoever saved it new, and the earlier record still
        // names chris.
        Assert.True(Open(null, "pat", "sales"));
        Add('O', "Name", U());
        Assert.Equal(UserId("pat"), Str('O', "Manager"));
        Assert.True(Module.MoveToRecord(T('O'), W(sChris)));
        Assert.Equal(UserId("chris"), Str('O', "Manager"));
        Assert.True(Open());
    }

    [Fact]
    public void GroupListGivesIdTabNameLines()
    {
        string sName = U(), sId = Add('G', "Name", sName);
        string sList = Read((b, n) => Module.GetGroupList(b, n));
        Assert.Contains(sId + "\t" + sName + "\n", sList);
        // Every line is an ID, a tab and a possibly empty name.
        Assert.Matches(@"^([^\t\n]+\t[^\t\n]*\n)+$", sList);
    }

    [Fact]
    public void SetGroupsListsOnlyTheCurrentGroupsRecords()
    {
        string sEmpty = Group(), sFull = Group();
        // Companies added now join sFull.
        Assert.True(Module.SortByParent(T('C'), T('G'), W(sFull), W(""), true));
        string sCompany = Add('C', "Name", U());
        Assert.True(Module.SetGroups(W(sEmpty + "\n" + sFull + "\n")));
        foreach (char c in "ACO")
        {
            // Group 0 (sEmpty) is current for each type, so two groups are counted but nothing is
            // listed.
            Assert.Equal(2, Get(c, false));
            Assert.Equal(0, Get(c, true));
            Assert.Equal(0, Count(c));
        }
        // Notes take no groups, so they report -1.
        Assert.Equal(-1, Get('N', false));
        Assert.True(Module.SetCurrentGroupIndex(T('C'), 1));
        // Only the company index changes here. Contacts and opportunities stay on group 0.
        Assert.Equal(1, Get('C', true));
        Assert.Equal(sCompany + ";", Walk('C', "ID"));
        Module.SetGroups(W(""));
    }

    // Leaves the default group on a group of its own: there is no way to clear it.
    [Fact]
    public void RecordsSavedNewJoinTheDefaultGroup()
    {
        string sGroup = Group();
        Assert.True(Module.SetDefaultGroup(W(sGroup)));
        string sA = Add('A', "Name", U()), sC = Add('C', "Name", U()), sO = Add('O', "Name", U());
        Assert.True(Module.SetGroups(W(sGroup + "\n")));
        Assert.Equal(sA + ";", Walk('A', "ID"));
        Assert.Equal(sC + ";", Walk('C', "ID"));
        Assert.Equal(sO + ";", Walk('O', "ID"));
        Module.SetGroups(W(""));
    }

    [Fact]
    public void UnknownGroupIdsAndTypeCodesAreRefused()
    {
        string sGroup = Group();
        Assert.True(Module.SetGroups(W(sGroup + "\n")));
        // The refused call leaves the earlier one-group setting in place.
        Assert.False(Module.SetGroups(W(sGroup + "\n" + Guid.NewGuid() + "\n")));
        Assert.Equal(1, Get('A', false));
        Assert.False(Module.SetDefaultGroup(W(Guid.NewGuid().ToString())));
        Assert.Equal(-1, Get('Z', false));
        Assert.Equal(-1, Get('Z', true));
        Module.SetGroups(W(""));
    }

    [Theory]
    [InlineData(2)]
    [InlineData(-1)]
    public void OutOfRangeGroupIndexGoesBackToGroupZero(int iGroup)
    {
        string sGroup = Group();
        // Naming the same group twice gives two entries, so index 1 is valid and 2 and -1 are out
        // of range.
        Assert.True(Module.SetGroups(W(sGroup + "\n" + sGroup + "\n")));
        Assert.True(Module.SetCurrentGroupIndex(T('O'), 1));
        Assert.Equal(1, Get('O', true));
        Module.SetCurrentGroupIndex(T('O'), iGroup);
        Assert.Equal(0, Get('O', true));
        Module.SetGroups(W(""));
    }
}
