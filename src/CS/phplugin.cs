/*
 * Implements a plugin for a PowerHome host process. The host calls PHPI_Init with its window
 * handle, a plugin index and an ID, and the class keeps these for later calls. PHPI_Command and
 * PHPI_WebCmd route requests. Any request that needs the host passes a formula string through
 * ph_formula, which sends it as a WM_COPYDATA message to the stored window and reads back the
 * reply. PHPI_Init must run before any formula path, because the handle and index are set only
 * there. Enable and Disable flip a status flag that PHPI_Status reports.
 */
using System;
using System.Runtime.InteropServices;

namespace PH_Plugin_Net
{
/// <summary>
/// Contract the host invokes on the plugin; phplugin implements every member.
/// </summary>
public interface IPHPlugin
{
   short PHPI_Init(int hPH, short iI, ref string sID);
   double PHPI_SDKVersion();
   string PHPI_GetPIVersion();
   string PHPI_GetPIInfo();
   short PHPI_Enable();
   short PHPI_Disable();
   short PHPI_Status();
   short PHPI_InitData(ref string sData);
   short PHPI_Close();
   string PHPI_Command(int lCmd, int lData1, int lData2, ref string sData1, ref string sData2);
   string PHPI_SysCommand(int lCmd, int lData1, int lData2, ref string sData1, ref string sData2);
   string PHPI_WebCmd(ref string sAction, short iAuth, ref string sB64Auth, ref string sIP, ref string sParms);
}

public class phplugin : IPHPlugin
{
   private int hPwrHome;
   private short iIndex;
   private string sPHID;
   private short iStatus;
   /// <summary>
   /// Reused by every ph_formula call and overwritten with the host's reply when one comes back.
   /// </summary>
   private PHConstants.COPYDATASTRUCT cds;
   public phplugin()
   { }
   public short PHPI_Init(int hPH, short iI, ref string sID)
   {
      hPwrHome = hPH;
      iIndex = iI;
      sPHID = sID;
      iStatus = 0;
      return 0;
   }
   public double PHPI_SDKVersion()
   { return 1.2; }
   public string PHPI_GetPIVersion()
   { return "1.2"; }
   public string PHPI_GetPIInfo()
   { return "PowerHome Plugin .Net Skeleton Project"; }
   public short PHPI_Enable()
   {
      iStatus = 1;
      return 0;
   }
   public short PHPI_Disable()
   {
      iStatus = 0;
      return 0;
   }
   public short PHPI_Status()
   { return iStatus; }
   public short PHPI_InitData(ref string sData)
   { return 0; }
   public short PHPI_Close()
   { return 0; }
   public string PHPI_Command(int lCmd, int lData1, int lData2, ref string sData1, ref string sData2)
   {
      // lCmd 1 shows sData1 in an OK/Cancel message box, 2 evaluates sData1 as a formula, 3 fires
      // this plugin's trigger, and any other value returns an empty string.
      if (lCmd == 1) //Echo
      {
         PHConstants.MessageBox(0, sData1, "PH Msg", 1);
         return "Messagebox Displayed.";
      }
      else if (lCmd == 2) //run PowerHome Formula
         return ph_formula(ref sData1, 1000);
      else if (lCmd == 3) //fire a trigger
      {
         // Embeds the ID from PHPI_Init between single quotes; the remaining trigger arguments are
         // fixed.
         string sf = "ph_pitrigger('" + sPHID + "',1,1,0,0,0,'','')";
         return ph_formula(ref sf, 1000);
      }
      else
         return "";
   }
   public string PHPI_SysCommand(int lCmd, int lData1, int lData2, ref string sData1, ref string sData2)
   {
      return "";
   }
   public string PHPI_WebCmd(ref string sAction, short iAuth, ref string sB64Auth, ref string sIP, ref string sParms)
   {
      // Only the action "formula" is handled; sParms is both echoed and evaluated in the page.
      if (sAction == "formula")
         return "<html><head><title>PowerHome Plugin Skeleton</title></head><body>" +
            "<h2>The result of your PowerHome formula: </h2>" +
            "<p>" + sParms + "</p><h2>Is:</h2><p>" + ph_formula(ref sParms, 1000) +
            "</p></body></html>";
      else
         return "<html><head><title>PowerHome Plugin Skeleton</title></head><body>" +
            "<h2>Action: </h2>" + sAction + " <h2>is not supported.</h2></body></html>";
   }
   private string ph_formula(ref string sFormula, int lType)
   {
      cds.dwData = lType;
      // cbData counts the string's characters, not the terminating zero that the LPStr marshaling
      // adds.
      cds.cbData = sFormula.Length;
      cds.lpData = sFormula;
      // Message 74 is WM_COPYDATA; wParam carries the index stored by PHPI_Init.
      int retint = PHConstants.SendMessage(hPwrHome, 74, iIndex, ref cds);
      // A nonzero result is read as the address of a reply COPYDATASTRUCT. On zero, cds still
      // holds the request, so the formula text itself is returned.
      if (retint != 0)
         cds = (PHConstants.COPYDATASTRUCT)Marshal.PtrToStructure((IntPtr)retint,
           typeof(PHConstants.COPYDATASTRUCT));
      return cds.lpData;
   }
   private string f_fixquotes(string sData)
   {
      sData=sData.Replace("'","~h7E~h27");
      return sData;
   }
}

internal class PHConstants
{
   /// <summary>
   /// Sequential layout keeps these fields in declared order when marshaled to SendMessage.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct COPYDATASTRUCT
   {
      public int dwData;
      public int cbData;
      [MarshalAs(UnmanagedType.LPStr)]
      public string lpData;
   }

   [DllImport("user32.dll")]
   public static extern int SendMessage(int hwnd, int msg, int wParam, ref COPYDATASTRUCT lParam);
   [DllImport("Kernel32.dll")]
   public static extern void RtlMoveMemory(ref int dest, int src, int size);
   [DllImport("Kernel32.dll")]
   public static extern void RtlMoveMemory(ref string dest, int src, int size);

   public enum MessageBoxResult : uint
   {
      /// <summary>
      /// Ok starts at 1 and the following names take 2 through 11; Timeout is set apart at 32000.
      /// </summary>
      Ok = 1, Cancel, Abort, Retry, Ignore, Yes, No, Close, Help, TryAgain, Continue, Timeout = 32000
   }
   [DllImport("user32.dll")]
   public static extern int MessageBox(int hwnd, string text, string caption, int type);
}
}
