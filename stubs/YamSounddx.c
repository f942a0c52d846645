/* Stand-in for the native sound library YamSounddx.dll, a sound device these machines do not
 * have. It accepts init, load and play, plays nothing, and reports every handle as stopped.
 * Built by src/Futsal.csproj into bin/libYamSounddx.so; Futsal.exe.config maps the name. */
#include <stdint.h>

int InitSoundDx(void *window, int id) { (void)window; (void)id; return 1; }
int64_t LoadSoundDx(const char *name, int handle, int group) { (void)name; (void)group; return handle; }
int PlaySoundDx(int handle) { return handle; }
int PlaySoundLoopDx(int handle) { return handle; }
int64_t PlayStopDx(int handle) { return handle; }
int64_t PlayStopLoopDx(int handle) { return handle; }
void PlayClearDx(void) { }
int PlayGetStatusDx(int handle) { (void)handle; return 0; }
void PlayPanDx(int handle, int pan) { (void)handle; (void)pan; }
void PlayVolumeDx(int handle, int volume) { (void)handle; (void)volume; }
void PlayPitchDx(int handle, int pitch) { (void)handle; (void)pitch; }
void ChgSoundSeiteki(void) { }
void SetCutVoice(int group) { (void)group; }
