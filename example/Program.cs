using System;
using PH_Plugin_Net;

// Does PowerHome's part: loads the plug-in, runs one command from the arguments, closes it.
IPHPlugin pi = new phplugin();
string sID = "SKELETON", sNone = "";
// hPH 1 means a PowerHome window.
pi.PHPI_Init(1, 1, ref sID);
pi.PHPI_Enable();
Console.WriteLine(pi.PHPI_GetPIInfo() + " " + pi.PHPI_GetPIVersion() + ", status " + pi.PHPI_Status());
// Takes either "web ACTION PARMS" or "CMD DATA"; any other argument count runs no command.
if (args.Length == 3 && args[0] == "web")
   Console.WriteLine(pi.PHPI_WebCmd(ref args[1], 0, ref sNone, ref sNone, ref args[2]));
else if (args.Length == 2)
   Console.WriteLine(pi.PHPI_Command(int.Parse(args[0]), 0, 0, ref args[1], ref sNone));
pi.PHPI_Disable();
pi.PHPI_Close();
