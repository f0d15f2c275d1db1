// Starts the console host on standard input: `dotnet run --project example`.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            new ConsoleHost(Console.Out).Run(Console.In);
        }
    }
}
