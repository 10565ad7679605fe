/*
 * Prints the running process's bitness: 32 when pointers are four bytes, otherwise 64.
 */
using System;

namespace GetOsVersion
{
  class Program
  {
    static void Main( string[] args )
    {
      if ( IntPtr.Size == 4 )
        Console.WriteLine("32");
      else
        Console.WriteLine("64");
    }
  }
}
