/*
 * Runs tsxUseCounter against fresh temporary lock folders: seats are taken up to the limit, a
 * refused counter still sees the count, and a released seat can be taken again.
 */
using System.IO;
using Sage.GoldInterop;
using Xunit;
using static Sage.GoldInterop.tsxUseCounter.UseStatusEnum;

public class tsxUseCounterTests
{
  static string NewDir() => Directory.CreateTempSubdirectory().FullName;

  [Fact]
  public void CountsSeatsUpToTheLimit()
  {
    string dir = NewDir();
    using var first = new tsxUseCounter(dir, "GL", 2);
    // Not in a using, so it can be disposed twice below; the repeat must free only its one seat.
    var second = new tsxUseCounter(dir, "GL", 2);
    using var third = new tsxUseCounter(dir, "GL", 2);

    Assert.Equal(USE_OK, first.UseStatus);
    Assert.Equal(USE_OK, second.UseStatus);
    Assert.Equal(USE_LIMIT_EXCEEDED, third.UseStatus);
    Assert.Equal(2, first.CurrentUses);
    Assert.Equal(2, third.CurrentUses);

    second.Dispose();
    second.Dispose();
    Assert.Equal(1, first.CurrentUses);
    using var fourth = new tsxUseCounter(dir, "GL", 2);
    Assert.Equal(USE_OK, fourth.UseStatus);
  }

  [Fact]
  public void UncountedAndUnopenedCountNoUses()
  {
    // A limit of 0 takes no seat and still reports USE_OK, while a folder that does not exist
    // gives USE_ERROR.
    using var uncounted = new tsxUseCounter(NewDir(), "GL", 0);
    using var missing = new tsxUseCounter(Path.Combine(NewDir(), "none"), "GL", 2);

    Assert.Equal(USE_OK, uncounted.UseStatus);
    Assert.Equal(0, uncounted.CurrentUses);
    Assert.Equal(USE_ERROR, missing.UseStatus);
    Assert.Equal(0, missing.CurrentUses);
  }
}
