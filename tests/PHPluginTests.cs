/*
 * Tests drive the plug-in the way PowerHome would. Each helper starts a fresh plug-in through
 * PHPI_Init with the ID "SKELETON", then issues one command or web action, and each fact checks
 * the returned string or status code. Commands 1 to 3 cover the message box, formula and trigger
 * paths. A window handle of 0 stands for no PowerHome, and in that case a formula comes back
 * unevaluated.
 */
using PH_Plugin_Net;
using Xunit;

public class PHPluginTests
{
   /// <summary>
   /// This is a shared empty string for the unused data arguments, kept as a field because ref
   /// parameters need a variable.
   /// </summary>
   private string sNone = "";

   // As PowerHome starts the plug-in: hPH 0 is no PowerHome window.
   private static IPHPlugin PHStart(int hPH)
   {
      IPHPlugin pi = new phplugin();
      string sID = "SKELETON";
      Assert.Equal(0, pi.PHPI_Init(hPH, 1, ref sID));
      return pi;
   }

   private string PHCommand(int hPH, int lCmd, string sData1)
   {
      return PHStart(hPH).PHPI_Command(lCmd, 0, 0, ref sData1, ref sNone);
   }

   private string PHWebCmd(string sAction, string sParms)
   {
      return PHStart(1).PHPI_WebCmd(ref sAction, 0, ref sNone, ref sNone, ref sParms);
   }

   [Fact]
   public void Lifecycle()
   {
      IPHPlugin pi = PHStart(1);
      Assert.Equal(0, pi.PHPI_Status());
      // Status reads 0 until Enable and reads 0 again after Disable, so the order of these calls
      // matters.
      Assert.Equal(0, pi.PHPI_Enable());
      Assert.Equal(1, pi.PHPI_Status());
      Assert.Equal(0, pi.PHPI_InitData(ref sNone));
      Assert.Equal("", pi.PHPI_SysCommand(1, 0, 0, ref sNone, ref sNone));
      Assert.Equal(0, pi.PHPI_Disable());
      Assert.Equal(0, pi.PHPI_Status());
      Assert.Equal(0, pi.PHPI_Close());
   }

   [Fact]
   public void Identity()
   {
      IPHPlugin pi = PHStart(1);
      Assert.Equal(1.2, pi.PHPI_SDKVersion());
      Assert.Equal("1.2", pi.PHPI_GetPIVersion());
      Assert.Equal("PowerHome Plugin .Net Skeleton Project", pi.PHPI_GetPIInfo());
   }

   [Fact]
   public void EchoShowsMessageBox()
   {
      Assert.Equal("Messagebox Displayed.", PHCommand(1, 1, "hello"));
   }

   [Fact]
   public void FormulaRunsInPowerHome()
   {
      Assert.Equal("42", PHCommand(1, 2, "40+2"));
   }

   [Fact]
   public void TriggerSendsPluginID()
   {
      Assert.Equal("ph_pitrigger('SKELETON',1,1,0,0,0,'','')", PHCommand(1, 3, ""));
   }

   [Fact]
   public void WebFormulaShowsResult()
   {
      Assert.Contains("<p>40+2</p><h2>Is:</h2><p>42</p>", PHWebCmd("formula", "40+2"));
   }

   [Fact]
   public void WebOtherActionNotSupported()
   {
      Assert.Contains("<h2>Action: </h2>status <h2>is not supported.</h2>", PHWebCmd("status", "40+2"));
   }

   [Fact]
   public void UnknownCommandAnswersEmpty()
   {
      // Command 4 is expected to answer an empty string rather than throw.
      Assert.Equal("", PHCommand(1, 4, "40+2"));
   }

   [Fact]
   public void FormulaWithoutPowerHomeComesBackUnevaluated()
   {
      // With hPH 0, "40+2" is expected back as given rather than "42".
      Assert.Equal("40+2", PHCommand(0, 2, "40+2"));
   }
}
