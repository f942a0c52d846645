/* Stand-in for the native pad library YamXInput.dll, a device these machines do not have. It
 * reports no pad and sends no packets. Built by src/Futsal.csproj into bin/libYamXInput.so;
 * Futsal.exe.config maps the name. */
int DllInit(void *window) { (void)window; return 0; }
void DllEnable(int enable) { (void)enable; }
void DllEnd(void) { }
int DllVibration(int pad, int left, int right, int time, int mode)
{
    (void)pad; (void)left; (void)right; (void)time; (void)mode;
    return 0;
}
