using System;
using Sage.GoldInterop;

// Takes a seat: dotnet run --project example -- <lock folder> <abbr> <max uses>
using (var counter = new tsxUseCounter(args[0], args[1], int.Parse(args[2])))
{
  Console.WriteLine(counter.UseStatus);
  Console.WriteLine($"{counter.CurrentUses} of {counter.MaxUses} in use");
  Console.WriteLine("Press Enter to give the seat back.");
  Console.ReadLine();
}
