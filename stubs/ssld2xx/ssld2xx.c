/*
 * Stand-in for FTDI's D2XX driver library (libssld2xx.so), which can't be had here. It holds
 * only the FT_* functions that PRIRORA.Communication.Ftdi's FtdiDriver.cs imports, and presents simulated devices in
 * place of USB ones. The device behind each is a plain stand-in, not a tile.
 *
 * Settings (environment variables, read when called):
 *   SSLD2XX_DEVICES  the devices present: entries "serial:description[:tileTypeId[:initFlags]]"
 *                    joined by ';', numbers in hex, e.g.
 *                    "TILE0001:PRIRORA Control I/F:21;TILE0002:PRIRORA Control I/F:23:1".
 *                    "@path" reads the same text from that file instead, at every listing, so a
 *                    test can plug and unplug devices by rewriting it.
 *   SSLD2XX_LOG      a file to which every byte written to any device is appended.
 *   SSLD2XX_CODES    message codes, if not the defaults below: "name=hex" joined by ','.
 *   SSLD2XX_INPUT    a file or FIFO read from the first open on, for what the devices send of
 *                    their own: each line "serial code payload" (hex; spaces in the payload
 *                    allowed), e.g. "TILE0001 0a 000001", becomes one frame from that device if
 *                    it is open. At the end of the file it waits for more.
 *
 * The device reads frames FF code len payload crc (crc: the byte sum of code, len and payload)
 * and answers the requests below with a frame carrying the same code; it ignores the rest. The
 * default codes are TempestMessageCodes' (PRIRORA.TempestSerialProtocol).
 *   istile=01   one byte: 1 when the device has a tile type id, else 0
 *   tileid=02   ushort (little-endian): the tile type id
 *   init=03     int: the init flags
 *   fw=4b       uint: the main firmware version (100)
 *   hw=4e       ushort: the hardware version (1); only to an empty request
 *   serial=06   the serial, zero-terminated
 *   ack=63      the request's own payload (the id of the command it acknowledges)
 * Calling convention: plain C (the Windows library's stdcall is cdecl on x64/arm64 Linux).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef DWORD FT_STATUS;
enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2, FT_DEVICE_NOT_OPENED = 3,
       FT_IO_ERROR = 4, FT_INVALID_PARAMETER = 6 };
#define FT_OPEN_BY_SERIAL_NUMBER 1u
#define FT_OPEN_BY_DESCRIPTION 2u
#define FT_OPEN_BY_LOCATION 4u
#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_LIST_ALL 0x20000000u
#define FT_EVENT_RXCHAR 1u
#define FT_PURGE_RX 1u

/* The event handle the library signals: the layout of FtdiUnixHelper.c's. */
typedef struct { pthread_cond_t eCondVar; pthread_mutex_t eMutex; int iVar; } EVENT_HANDLE;

typedef struct
{
    DWORD Flags, Type, ID, LocId;
    char SerialNumber[16];
    char Description[64];
    void *ftHandle;
} FT_DEVICE_LIST_INFO_NODE;

#define MAX_DEVICES 16
#define RX_SIZE 65536

typedef struct
{
    char serial[16], description[64];
    unsigned tileTypeId, initFlags;
    int present, open;
    DWORD readTimeoutMs, eventMask;
    EVENT_HANDLE *event;
    uint8_t rx[RX_SIZE];
    size_t rxLen;
    uint8_t tx[512];
    size_t txLen;
} Device;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t s_rxReady = PTHREAD_COND_INITIALIZER;
static Device s_devices[MAX_DEVICES];
static int s_numDevices;
static FT_DEVICE_LIST_INFO_NODE s_infoList[MAX_DEVICES];
static DWORD s_infoCount;
static pthread_t s_input;

enum { C_ISTILE, C_TILEID, C_INIT, C_FW, C_HW, C_SERIAL, C_ACK, C_COUNT };
static const char *s_codeNames[C_COUNT] = { "istile", "tileid", "init", "fw", "hw", "serial", "ack" };
static const int s_defaultCodes[C_COUNT] = { 0x01, 0x02, 0x03, 0x4B, 0x4E, 0x06, 0x63 };

static int code_of(int which)
{
    int code = s_defaultCodes[which];
    size_t n = strlen(s_codeNames[which]);
    for (const char *p = getenv("SSLD2XX_CODES"); p != NULL; p = strchr(p, ','), p = p ? p + 1 : NULL)
        if (strncmp(p, s_codeNames[which], n) == 0 && p[n] == '=')
            code = (int)strtol(p + n + 1, NULL, 16);
    return code;
}

/* Re-reads SSLD2XX_DEVICES: known serials keep their state, the rest are added or marked gone. */
static void refresh_devices(void)
{
    const char *setting = getenv("SSLD2XX_DEVICES");
    char text[4096] = "";
    if (setting != NULL && setting[0] == '@')
    {
        FILE *f = fopen(setting + 1, "r");
        if (f != NULL)
        {
            text[fread(text, 1, sizeof text - 1, f)] = 0;
            fclose(f);
        }
    }
    else if (setting != NULL)
        snprintf(text, sizeof text, "%s", setting);

    for (int i = 0; i < s_numDevices; i++)
        s_devices[i].present = 0;
    char *save = NULL;
    for (char *entry = strtok_r(text, ";\r\n", &save); entry; entry = strtok_r(NULL, ";\r\n", &save))
    {
        char *fields[4] = { entry, NULL, NULL, NULL };
        for (int f = 1; f < 4 && fields[f - 1] && (fields[f] = strchr(fields[f - 1], ':')); f++)
            *fields[f]++ = 0;
        if (fields[1] == NULL || fields[0][0] == 0)
            continue;
        int i = 0;
        while (i < s_numDevices && strcmp(s_devices[i].serial, fields[0]) != 0)
            i++;
        if (i == s_numDevices)
        {
            if (s_numDevices == MAX_DEVICES)
                continue;
            memset(&s_devices[i], 0, sizeof(Device));
            snprintf(s_devices[i].serial, sizeof s_devices[i].serial, "%s", fields[0]);
            s_numDevices++;
        }
        Device *d = &s_devices[i];
        snprintf(d->description, sizeof d->description, "%s", fields[1]);
        d->tileTypeId = fields[2] ? (unsigned)strtoul(fields[2], NULL, 16) : 0;
        d->initFlags = fields[3] ? (unsigned)strtoul(fields[3], NULL, 16) : 0;
        d->present = 1;
    }
    pthread_cond_broadcast(&s_rxReady); /* a reader of a device now gone stops waiting */
}

static int present_count(void)
{
    int n = 0;
    for (int i = 0; i < s_numDevices; i++)
        n += s_devices[i].present;
    return n;
}

/* Takes the lock and checks the handle; returns NULL (lock released) for a bad one. */
static Device *lock_device(void *handle)
{
    pthread_mutex_lock(&s_lock);
    for (int i = 0; i < s_numDevices; i++)
        if (handle == &s_devices[i] && s_devices[i].open)
            return &s_devices[i];
    pthread_mutex_unlock(&s_lock);
    return NULL;
}

#define WITH_DEVICE(h) Device *d = lock_device(h); if (d == NULL) return FT_INVALID_HANDLE
#define DONE(status) do { pthread_mutex_unlock(&s_lock); return (status); } while (0)

static void reply(Device *d, uint8_t code, const uint8_t *payload, uint8_t len)
{
    if (d->rxLen + len + 4u > RX_SIZE)
        return;
    uint8_t *out = d->rx + d->rxLen, crc = (uint8_t)(code + len);
    out[0] = 0xFF;
    out[1] = code;
    out[2] = len;
    for (int i = 0; i < len; i++)
        crc += out[3 + i] = payload[i];
    out[3 + len] = crc;
    d->rxLen += len + 4u;
    pthread_cond_broadcast(&s_rxReady);
    if (d->event != NULL && (d->eventMask & FT_EVENT_RXCHAR))
    {
        pthread_mutex_lock(&d->event->eMutex);
        d->event->iVar = 1;
        pthread_cond_signal(&d->event->eCondVar);
        pthread_mutex_unlock(&d->event->eMutex);
    }
}

static void answer(Device *d, uint8_t code, const uint8_t *payload, uint8_t len)
{
    uint8_t out[8] = { 0 };
    if (code == code_of(C_ISTILE))
        out[0] = d->tileTypeId != 0, reply(d, code, out, 1);
    else if (code == code_of(C_TILEID))
        out[0] = (uint8_t)d->tileTypeId, out[1] = (uint8_t)(d->tileTypeId >> 8), reply(d, code, out, 2);
    else if (code == code_of(C_INIT))
    {
        for (int i = 0; i < 4; i++)
            out[i] = (uint8_t)(d->initFlags >> (8 * i));
        reply(d, code, out, 4);
    }
    else if (code == code_of(C_FW))
        out[0] = 100, reply(d, code, out, 4);
    else if (code == code_of(C_HW) && len == 0)
        out[0] = 1, reply(d, code, out, 2);
    else if (code == code_of(C_SERIAL))
        reply(d, code, (const uint8_t *)d->serial, (uint8_t)(strlen(d->serial) + 1));
    else if (code == code_of(C_ACK))
        reply(d, code, payload, len);
}

/* Reads SSLD2XX_INPUT for ever: each line's frame is put on the named device's receive queue. */
static void *read_input(void *path)
{
    FILE *f = fopen(path, "r");
    char line[1024], serial[16];
    unsigned code, digit;
    int used, n;
    const char *p;
    while (f != NULL)
    {
        if (fgets(line, sizeof line, f) == NULL)
        {
            clearerr(f);
            usleep(100000);
            continue;
        }
        if (sscanf(line, "%15s %x%n", serial, &code, &used) != 2)
            continue;
        uint8_t payload[255];
        for (n = 0, p = line + used; n < 2 * 255 && sscanf(p, " %1x%n", &digit, &used) == 1; n++, p += used)
            payload[n / 2] = (uint8_t)(n % 2 ? payload[n / 2] << 4 | digit : digit);
        pthread_mutex_lock(&s_lock);
        for (int i = 0; i < s_numDevices; i++)
            if (strcmp(s_devices[i].serial, serial) == 0 && s_devices[i].open)
                reply(&s_devices[i], (uint8_t)code, payload, (uint8_t)(n / 2));
        pthread_mutex_unlock(&s_lock);
    }
    return NULL;
}

/* Takes whole frames off the bytes written so far; bytes that start no valid frame are dropped. */
static void take_frames(Device *d)
{
    for (;;)
    {
        size_t start = 0;
        while (start < d->txLen && d->tx[start] != 0xFF)
            start++;
        memmove(d->tx, d->tx + start, d->txLen -= start);
        if (d->txLen < 3 || d->txLen < d->tx[2] + 4u)
            return;
        uint8_t len = d->tx[2], crc = 0;
        for (int i = 1; i < len + 3; i++)
            crc += d->tx[i];
        size_t used = 1;
        if (crc == d->tx[len + 3])
        {
            answer(d, d->tx[1], d->tx + 3, len);
            used = len + 4u;
        }
        memmove(d->tx, d->tx + used, d->txLen -= used);
    }
}

FT_STATUS FT_SetVIDPID(DWORD vid, DWORD pid) { (void)vid; (void)pid; return FT_OK; }
FT_STATUS FT_GetLibraryVersion(DWORD *version) { *version = 0x00010000; return FT_OK; }

FT_STATUS FT_GetDriverVersion(void *h, DWORD *version)
{
    WITH_DEVICE(h);
    *version = 0x00010000;
    DONE(FT_OK);
}

FT_STATUS FT_CreateDeviceInfoList(DWORD *numDevs)
{
    pthread_mutex_lock(&s_lock);
    refresh_devices();
    s_infoCount = 0;
    for (int i = 0; i < s_numDevices; i++)
    {
        Device *d = &s_devices[i];
        if (!d->present)
            continue;
        FT_DEVICE_LIST_INFO_NODE *node = &s_infoList[s_infoCount++];
        memset(node, 0, sizeof *node);
        node->Flags = d->open ? 1 : 0;
        node->Type = 5; /* FT_DEVICE_232R */
        node->ID = 0x31E90021;
        node->LocId = 0x100 + (DWORD)i;
        memcpy(node->SerialNumber, d->serial, sizeof node->SerialNumber);
        memcpy(node->Description, d->description, sizeof node->Description);
        node->ftHandle = d->open ? d : NULL;
    }
    *numDevs = s_infoCount;
    DONE(FT_OK);
}

FT_STATUS FT_GetDeviceInfoList(FT_DEVICE_LIST_INFO_NODE *dest, DWORD *numDevs)
{
    pthread_mutex_lock(&s_lock);
    memcpy(dest, s_infoList, s_infoCount * sizeof *dest);
    *numDevs = s_infoCount;
    DONE(FT_OK);
}

FT_STATUS FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *locId,
                                 char *serial, char *description, void **handle)
{
    pthread_mutex_lock(&s_lock);
    if (index >= s_infoCount)
        DONE(FT_DEVICE_NOT_FOUND);
    FT_DEVICE_LIST_INFO_NODE *node = &s_infoList[index];
    *flags = node->Flags, *type = node->Type, *id = node->ID, *locId = node->LocId;
    memcpy(serial, node->SerialNumber, sizeof node->SerialNumber);
    memcpy(description, node->Description, sizeof node->Description);
    *handle = node->ftHandle;
    DONE(FT_OK);
}

FT_STATUS FT_ListDevices(void *arg1, void *arg2, DWORD flags)
{
    pthread_mutex_lock(&s_lock);
    refresh_devices();
    if (flags & FT_LIST_NUMBER_ONLY)
    {
        *(DWORD *)arg1 = (DWORD)present_count();
        DONE(FT_OK);
    }
    if (!(flags & FT_LIST_ALL))
        DONE(FT_INVALID_PARAMETER);
    DWORD n = 0;
    for (int i = 0; i < s_numDevices; i++)
    {
        Device *d = &s_devices[i];
        if (!d->present)
            continue;
        if (flags & FT_OPEN_BY_LOCATION)
            ((DWORD *)arg1)[n] = 0x100 + (DWORD)i;
        else if (((char **)arg1)[n] != NULL)
            strcpy(((char **)arg1)[n], (flags & FT_OPEN_BY_DESCRIPTION) ? d->description : d->serial);
        n++;
    }
    *(DWORD *)arg2 = n;
    DONE(FT_OK);
}

FT_STATUS FT_OpenEx(const char *arg, DWORD flags, void **handle)
{
    *handle = NULL;
    pthread_mutex_lock(&s_lock);
    refresh_devices();
    for (int i = 0; i < s_numDevices; i++)
    {
        Device *d = &s_devices[i];
        const char *name = (flags & FT_OPEN_BY_DESCRIPTION) ? d->description : d->serial;
        if (!d->present || strcmp(name, arg) != 0)
            continue;
        if (d->open)
            DONE(FT_DEVICE_NOT_OPENED);
        d->open = 1;
        d->rxLen = d->txLen = 0;
        d->readTimeoutMs = 0;
        d->event = NULL;
        d->eventMask = 0;
        *handle = d;
        if (!s_input && getenv("SSLD2XX_INPUT") != NULL)
            pthread_create(&s_input, NULL, read_input, getenv("SSLD2XX_INPUT"));
        DONE(FT_OK);
    }
    DONE(FT_DEVICE_NOT_FOUND);
}

FT_STATUS FT_Close(void *h)
{
    WITH_DEVICE(h);
    d->open = 0;
    d->event = NULL;
    pthread_cond_broadcast(&s_rxReady);
    DONE(FT_OK);
}

/* Waits for the bytes asked for until the read timeout (0: for ever) and returns what there is. */
FT_STATUS FT_Read(void *h, void *buffer, DWORD toRead, DWORD *numRead)
{
    *numRead = 0;
    WITH_DEVICE(h);
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += d->readTimeoutMs / 1000;
    until.tv_nsec += (long)(d->readTimeoutMs % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L)
        until.tv_sec++, until.tv_nsec -= 1000000000L;
    int rc = 0;
    while (d->open && d->present && d->rxLen < toRead && rc == 0)
        rc = d->readTimeoutMs ? pthread_cond_timedwait(&s_rxReady, &s_lock, &until)
                              : pthread_cond_wait(&s_rxReady, &s_lock);
    if (!d->open || !d->present)
        DONE(FT_IO_ERROR);
    DWORD n = d->rxLen < toRead ? (DWORD)d->rxLen : toRead;
    memcpy(buffer, d->rx, n);
    memmove(d->rx, d->rx + n, d->rxLen -= n);
    *numRead = n;
    DONE(FT_OK);
}

FT_STATUS FT_Write(void *h, const void *buffer, DWORD toWrite, DWORD *written)
{
    *written = 0;
    WITH_DEVICE(h);
    if (!d->present)
        DONE(FT_IO_ERROR);
    const char *logPath = getenv("SSLD2XX_LOG");
    FILE *log = logPath ? fopen(logPath, "ab") : NULL;
    if (log != NULL)
    {
        fwrite(buffer, 1, toWrite, log);
        fclose(log);
    }
    for (DWORD i = 0; i < toWrite; i++)
    {
        if (d->txLen == sizeof d->tx)
            d->txLen = 0;
        d->tx[d->txLen++] = ((const uint8_t *)buffer)[i];
        take_frames(d);
    }
    *written = toWrite;
    DONE(FT_OK);
}

FT_STATUS FT_SetTimeouts(void *h, DWORD readTimeout, DWORD writeTimeout)
{
    (void)writeTimeout;
    WITH_DEVICE(h);
    d->readTimeoutMs = readTimeout;
    DONE(FT_OK);
}

FT_STATUS FT_SetEventNotification(void *h, DWORD mask, void *event)
{
    WITH_DEVICE(h);
    d->eventMask = mask;
    d->event = event;
    DONE(FT_OK);
}

FT_STATUS FT_GetQueueStatus(void *h, DWORD *rxBytes)
{
    WITH_DEVICE(h);
    *rxBytes = (DWORD)d->rxLen;
    DONE(d->present ? FT_OK : FT_IO_ERROR);
}

FT_STATUS FT_GetStatus(void *h, DWORD *rxBytes, DWORD *txBytes, DWORD *events)
{
    WITH_DEVICE(h);
    *rxBytes = (DWORD)d->rxLen;
    *txBytes = 0;
    *events = d->rxLen ? FT_EVENT_RXCHAR : 0;
    DONE(d->present ? FT_OK : FT_IO_ERROR);
}

/* CTS and DSR up; line status (second byte): transmitter empty. */
FT_STATUS FT_GetModemStatus(void *h, DWORD *status)
{
    WITH_DEVICE(h);
    *status = 0x6030;
    DONE(FT_OK);
}

FT_STATUS FT_Purge(void *h, DWORD mask)
{
    WITH_DEVICE(h);
    if (mask & FT_PURGE_RX)
        d->rxLen = 0;
    DONE(FT_OK);
}

FT_STATUS FT_ResetDevice(void *h)
{
    WITH_DEVICE(h);
    d->rxLen = d->txLen = 0;
    DONE(FT_OK);
}

FT_STATUS FT_GetLatencyTimer(void *h, uint8_t *latency)
{
    WITH_DEVICE(h);
    *latency = 16;
    DONE(FT_OK);
}

/* Settings a simulated line doesn't need: accepted on an open handle. */
#define ACCEPT(signature) FT_STATUS signature { WITH_DEVICE(h); DONE(FT_OK); }
ACCEPT(FT_SetBaudRate(void *h, DWORD baud))
ACCEPT(FT_SetDataCharacteristics(void *h, uint8_t wordLength, uint8_t stopBits, uint8_t parity))
ACCEPT(FT_SetFlowControl(void *h, uint16_t flow, uint8_t xon, uint8_t xoff))
ACCEPT(FT_SetLatencyTimer(void *h, uint8_t latency))
ACCEPT(FT_SetBreakOn(void *h))
ACCEPT(FT_SetBreakOff(void *h))
ACCEPT(FT_ResetPort(void *h))
ACCEPT(FT_CyclePort(void *h))
ACCEPT(FT_StopInTask(void *h))
ACCEPT(FT_RestartInTask(void *h))
