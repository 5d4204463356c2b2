/* Stand-in for Windows' user32.dll, not the real one: MessageBox prints, and SendMessage
   plays PowerHome's window, answering WM_COPYDATA formulas that are integer sums. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

typedef struct
{
   int dwData;
   int cbData;
   char *lpData;
} COPYDATASTRUCT;

int MessageBox(int hwnd, const char *text, const char *caption, int type)
{
   printf("[%s] %s\n", caption, text);
   fflush(stdout);
   return 1;
}

int SendMessage(int hwnd, int msg, int wParam, COPYDATASTRUCT *lParam)
{
   static COPYDATASTRUCT *reply; /* below 2 GiB: the plug-in reads its address as an int */
   char *p = lParam->lpData, *end, *text;
   long sum = 0;
   if (hwnd == 0 || msg != 74)
      return 0;
   if (!reply)
      reply = mmap((void *)0x10000000, 4096, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
   text = (char *)(reply + 1);
   for (;;)
   {
      sum += strtol(p, &end, 10);
      if (end == p || (*end != '+' && *end != '-'))
         break;
      p = end;
   }
   if (end != p && *end == '\0')
      snprintf(text, 4096 - sizeof *reply, "%ld", sum);
   else
      snprintf(text, 4096 - sizeof *reply, "%s", lParam->lpData);
   reply->dwData = lParam->dwData;
   reply->cbData = strlen(text);
   reply->lpData = text;
   return (int)(long)reply;
}
