/* This is a stand-in for Windows' winmm.dll waveOut output device, used because there is no winmm
   here; it accepts and discards audio. Mono maps NAudio's DllImport("winmm.dll") to this libwinmm.so.
   It exports only what NAudio's WaveOut calls for Init/Play/Stop/PlaybackState/Dispose. Each buffer
   is consumed the moment it is written (marked done). NAudio's function (console) or window (WinForms)
   callback is never called: playback stays "Playing" until stopped, and Stop/Dispose need no signal. */
#include <stdint.h>

typedef unsigned int UINT;      /* Windows types as laid out on 64-bit Linux */
typedef uint32_t DWORD;
typedef uintptr_t DWORD_PTR;
typedef UINT MMRESULT;
typedef void *HWAVEOUT;
typedef struct wavehdr_tag {
    char *lpData;
    DWORD dwBufferLength, dwBytesRecorded;
    DWORD_PTR dwUser;
    DWORD dwFlags, dwLoops;
    struct wavehdr_tag *lpNext;
    DWORD_PTR reserved;
} WAVEHDR;
_Static_assert(sizeof(WAVEHDR) == 48, "WAVEHDR layout");
enum { MMSYSERR_NOERROR = 0, WHDR_DONE = 1, WHDR_PREPARED = 2 };
static char device;             /* the one pretend device; every handle points at it */

MMRESULT waveOutOpen(HWAVEOUT *phwo, UINT uDeviceID, const void *pwfx, DWORD_PTR dwCallback,
                     DWORD_PTR dwInstance, DWORD fdwOpen)
{
    *phwo = &device;
    return MMSYSERR_NOERROR;
}
MMRESULT waveOutPrepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    pwh->dwFlags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}
MMRESULT waveOutWrite(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    pwh->dwFlags |= WHDR_DONE;  /* discarded: done at once, never queued */
    return MMSYSERR_NOERROR;
}
MMRESULT waveOutReset(HWAVEOUT hwo) { return MMSYSERR_NOERROR; }  /* nothing is ever queued */
MMRESULT waveOutUnprepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    pwh->dwFlags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}
MMRESULT waveOutClose(HWAVEOUT hwo) { return MMSYSERR_NOERROR; }
