using System;

namespace DorleLia
{
    /// <summary>
    /// Does the forms' part: runs the check that the first argument names and prints its answer.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            CheckDuplicates check = new CheckDuplicates();
            switch (args[0])
            {
                case "model":
                    Console.WriteLine(check.modelExist(args[1]));
                    break;
                case "manufacturer":
                    Console.WriteLine(check.manufacturerExist(args[1]));
                    break;
                case "vehicle":
                    Console.WriteLine(check.vehicleExist(int.Parse(args[1]), int.Parse(args[2])));
                    break;
                case "client":
                    Console.WriteLine(check.clientExist(args[1], args[2]));
                    break;
            }
        }
    }
}
