/*
 * Checks that AttachmentsManagedUI returns its links, notes and flags exactly as assigned.
 */
using System.Collections;
using Sage.Attachments;
using Xunit;

public class AttachmentsManagedUITests
{
  [Fact]
  public void CarriesLinksNotesAndFlagsAsSet()
  {
    using var ui = new AttachmentsManagedUI { ReadOnly = true, HasNotesOrFileLinksChanged = true };
    ui.Links = new ArrayList { "a.txt" };
    ui.Notes = "note";
    // Adding after assignment must show up in Links, so the list the caller sets is the one it
    // reads back.
    ui.Links.Add("b.txt");

    Assert.Equal(new[] { "a.txt", "b.txt" }, ui.Links.ToArray());
    Assert.Equal("note", ui.Notes);
    Assert.True(ui.ReadOnly);
    Assert.True(ui.HasNotesOrFileLinksChanged);
    ui.HasNotesOrFileLinksChanged = false;
    // Changing Notes after clearing the flag must leave it false, because the flag holds only what
    // the caller last stored.
    ui.Notes = "other";
    Assert.False(ui.HasNotesOrFileLinksChanged);
  }
}
