// The start program: the host's part (what the Unity player does), and no more.
using System;

public static class Program
{
	public static int Main(string[] _args)
	{
		Console.WriteLine("Ratchet: the host is not wired yet.");
		return 0;
	}
}
