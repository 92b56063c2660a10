/*
 * libFtdiUnixHelper.1.dylib: the native side of FtdiDriverUnixHelper.cs (the file keeps that
 * name on every Unix, since the DllImport names it so).
 *
 * It makes the event handle that FtdiDriver.SetEventNotification hands to the FTDI D2XX driver
 * on Unix: a condition variable, its mutex and a flag, in the order the driver expects. The
 * driver sets the flag and signals the condition when data arrives; PosixReceivedDataEvent
 * waits on it here. The event resets itself when a wait returns.
 */
#include <errno.h>
#include <pthread.h>
#include <stdlib.h>
#include <time.h>

typedef struct
{
    pthread_cond_t eCondVar;
    pthread_mutex_t eMutex;
    int iVar;
} FtdiEventHandle;

#define CURRENT_VERSION 1.0f
#define COMPATIBILITY_VERSION 1.0f

void *NativeCreateFtdiEventHandle(void)
{
    FtdiEventHandle *handle = calloc(1, sizeof(FtdiEventHandle));
    if (handle == NULL)
        return NULL;
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&handle->eCondVar, &attr);
    pthread_condattr_destroy(&attr);
    pthread_mutex_init(&handle->eMutex, NULL);
    return handle;
}

/* Returns 1 when the event was set within the time given, 0 on a timeout or a bad handle. */
int NativeEventTimedWait(FtdiEventHandle *handle, int timeoutSecs, int timeoutMs)
{
    if (handle == NULL)
        return 0;
    struct timespec until;
    clock_gettime(CLOCK_MONOTONIC, &until);
    until.tv_sec += timeoutSecs;
    until.tv_nsec += (long)timeoutMs * 1000000L;
    if (until.tv_nsec >= 1000000000L)
    {
        until.tv_sec += 1;
        until.tv_nsec -= 1000000000L;
    }
    int rc = 0;
    pthread_mutex_lock(&handle->eMutex);
    while (!handle->iVar && rc != ETIMEDOUT)
        rc = pthread_cond_timedwait(&handle->eCondVar, &handle->eMutex, &until);
    int signalled = handle->iVar;
    handle->iVar = 0;
    pthread_mutex_unlock(&handle->eMutex);
    return signalled;
}

int NativeEventSignal(FtdiEventHandle *handle)
{
    if (handle == NULL)
        return 0;
    pthread_mutex_lock(&handle->eMutex);
    handle->iVar = 1;
    pthread_cond_signal(&handle->eCondVar);
    pthread_mutex_unlock(&handle->eMutex);
    return 1;
}

int NativeDestroyFtdiEventHandle(FtdiEventHandle *handle)
{
    if (handle == NULL)
        return 0;
    pthread_cond_destroy(&handle->eCondVar);
    pthread_mutex_destroy(&handle->eMutex);
    free(handle);
    return 1;
}

float NativeGetCurrentVersion(void)
{
    return CURRENT_VERSION;
}

float NativeGetCompatibilityVersion(void)
{
    return COMPATIBILITY_VERSION;
}
