/*
 * Stand-in for the CP device library (libsg3v2surface) that CPApi imports: keeps what is
 * written to it and answers reads from that; reports one fixed identity; sends the events of the
 * transmitter's controls that the host works through its standin_ exports, and the telemetry of
 * the file that SG3_TELEMETRY_FILE names, each time it is put there.
 */
#define _POSIX_C_SOURCE 200809L

#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define NO_ERROR 0
#define NO_RESPONSE (-1)
#define ERR_TIMEOUT (-2)
#define ERR_INVALID_PARAM (-3)
#define ERR_NOT_INITIALIZED (-4)

#define NUM_DM 5
#define NUM_SERVOS 16
#define NUM_GLUE 12
#define NUM_MIX 16
#define MIX_FIRST 146
#define NUM_VSWITCH 16
#define VSWITCH_FIRST 200
#define NUM_SOFTSW 16
#define NUM_LAUNCH 5
#define LAUNCH_PTS 8
#define CURVE_PTS 7
#define NUM_LIGHTBAR 8
#define NUM_DMODE 16
#define MAX_IDS 256
#define MAX_FIELDS 512
#define FIELD_MAX 256
#define RF_FIELD_ID ((209u << 24) | (12u << 8))
#define TELEMETRY_PAYLOAD 16
#define TELEMETRY_GAP_MS 20
#define TELEMETRY_POLL_MS 50
#define MONITOR_CENTER 1024

#define SERIAL "IXSR0001234567"
#define SERIAL_FORMATTED "IXSR-0001-234567"
#define RF_PID "SH"

typedef void (*EventCb)(int32_t eventId, void *payload);
typedef void (*FwdPgmCb)(void *payload);
typedef void (*ProgressCb)(int32_t percent);

typedef struct
{
    uint32_t GlueVersion;
    uint64_t GlueSwitchData;
    int16_t Channels[NUM_GLUE];
} GlueData;

typedef struct
{
    uint8_t points;
    int16_t x[CURVE_PTS], y[CURVE_PTS];
} Curve;

/* Settings kept per device id (ECPSIDS): curves, expo, trims, alarms, outputs. */
typedef struct
{
    uint8_t used;
    uint16_t id, expoOtf;
    int16_t expoRight[NUM_DM], expoLeft[NUM_DM];
    uint8_t curveType[NUM_DM];
    Curve curve[NUM_DM];
    uint8_t trimCommon, trimControl[5], trimSteps[NUM_DM];
    int16_t trimValue[NUM_DM];
    uint8_t centerAlarm;
    int16_t output;
} IdState;

typedef struct
{
    int16_t subTrim, limitHigh, limitLow, speed[NUM_DM];
    uint8_t reverse, vSource;
    uint16_t speedOtf, trimId, sourceId;
} ServoState;

typedef struct
{
    uint16_t switchId, activePositions, driveModes, inputId, outChan;
    uint8_t trimIncluded;
    int16_t right, left;
} MixState;

typedef struct
{
    uint16_t conditionId, activePositions;
    uint8_t stepsActive;
    uint32_t speed;
    int16_t trip[LAUNCH_PTS], target[LAUNCH_PTS];
} LaunchCurve;

typedef struct
{
    int16_t throttleRate, brakeRate, moaRearRate;
    uint8_t idleUp;
    uint8_t absEnabled, absPulses, absDelay;
    int16_t absPoint, absWidth;
    uint8_t tractionEnabled;
    int16_t tractionCutoff, tractionRamp;
    int16_t steerLeft, steerRight;
    uint8_t awsMode, awsTrim;
    int16_t awsRight, awsLeft;
    uint8_t avcEnabled;
    int8_t avcSteeringGain, avcThrottleGain, avcSteeringPriority;
} DriveModeState;

typedef struct
{
    uint8_t enabled, servo;
} Assignment;

typedef struct
{
    uint8_t used;
    uint32_t id, len;
    uint8_t data[FIELD_MAX];
} Field;

/* The device's memory: survives termLibSG3. */
static struct
{
    uint8_t region, bindType, bindState, frameRate, rfEnabled, heartbeat;
    int16_t dModeAnalog[NUM_DMODE];
    int16_t calMax[NUM_GLUE], calMin[NUM_GLUE], calNeutral[NUM_GLUE];
    uint64_t switchBits;
    uint8_t trimBytes[6], seqBytes[6];
    uint8_t modelMatchId, modelType, currentDriveMode;
    uint16_t driveModeSwitch;
    uint8_t driveModeTable[NUM_DM];
    uint8_t switchToggle[256];
    uint8_t vSwitch[NUM_VSWITCH], softSwitch[NUM_SOFTSW];
    uint16_t launchStartId, launchBoostId, launchCurveSelectId;
    uint8_t launchCurveSelectManual, launchJumpToDisplay, launchAlert;
    uint16_t launchActiveStart, launchActiveBoost;
    int16_t launchBoost;
    LaunchCurve launch[NUM_LAUNCH];
    uint8_t lightbar[NUM_LIGHTBAR][4];
    uint8_t flashlight;
    ServoState servo[NUM_SERVOS];
    MixState mix[NUM_MIX];
    DriveModeState dm[NUM_DM];
    uint16_t throttleRateOtf, brakeRateOtf, steeringOverrideOtf, rossOtf, idleUpOtf;
    uint16_t moaOtf, tractionOtf, steeringRateOtf;
    int16_t steeringOverrideRate;
    Assignment moa, independentBrake, ross, dualSteering, aws;
    uint8_t avcEnabled;
    uint16_t avcSteeringGainOtf, avcThrottleGainOtf, avcSteeringPriorityOtf;
    uint8_t complianceMode, complianceRegion, complianceCommand;
    uint8_t complianceAntenna, complianceProtocol, complianceResetRf;
    uint8_t modelDumpStarted;
} dev;

static IdState g_ids[MAX_IDS];
/* RF is on at the device's power-up. */
static Field g_fields[MAX_FIELDS] = { { 1, RF_FIELD_ID, 1, { 1 } } };
static uint16_t g_monitor[NUM_SERVOS] =
{
    MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER,
    MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER,
    MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER,
    MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER, MONITOR_CENTER
};

/* Library state. */
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static int g_initialized;
static unsigned g_generation;
static EventCb g_eventCb;
static EventCb g_telemetryCb;
static FwdPgmCb g_fwdPgmCb;
static pthread_t g_thread;
static int g_threadActive;

/* Every call locks; calls other than init/term fail when not initialized. */
#define BEGIN \
    int rc_ = NO_ERROR; \
    pthread_mutex_lock(&g_lock); \
    if (!g_initialized) \
    { \
        rc_ = ERR_NOT_INITIALIZED; \
        goto done_; \
    }
#define CHECK(cond) \
    if (!(cond)) \
    { \
        rc_ = ERR_INVALID_PARAM; \
        goto done_; \
    }
#define END \
done_: \
    pthread_mutex_unlock(&g_lock); \
    return rc_;

#define SET_G(name, type, var) \
int name(type value) \
{ \
    BEGIN; \
    var = value; \
    END; \
}
#define GET_G(name, type, var) \
int name(type *pValue) \
{ \
    BEGIN; \
    CHECK(pValue != NULL); \
    *pValue = var; \
    END; \
}
#define SET_DM(name, type, member) \
int name(uint8_t driveMode, type value) \
{ \
    BEGIN; \
    CHECK(driveMode < NUM_DM); \
    dev.dm[driveMode].member = value; \
    END; \
}
#define GET_DM(name, type, member) \
int name(uint8_t driveMode, type *pValue) \
{ \
    BEGIN; \
    CHECK(driveMode < NUM_DM && pValue != NULL); \
    *pValue = dev.dm[driveMode].member; \
    END; \
}
#define SET_SERVO(name, type, member) \
int name(uint8_t servo, type value) \
{ \
    BEGIN; \
    CHECK(servo < NUM_SERVOS); \
    dev.servo[servo].member = value; \
    END; \
}
/* Stand-in only: reads back a servo's value, as last set. */
#define GET_SERVO(name, type, member) \
int name(uint8_t servo, type *pValue) \
{ \
    BEGIN; \
    CHECK(servo < NUM_SERVOS && pValue != NULL); \
    *pValue = dev.servo[servo].member; \
    END; \
}
#define GET_CONST(name, value) \
int name(uint8_t *pValue) \
{ \
    BEGIN; \
    CHECK(pValue != NULL); \
    *pValue = (value); \
    END; \
}
#define SET_ID(name, type, member) \
int name(uint16_t id, type value) \
{ \
    IdState *s; \
    BEGIN; \
    s = id_state(id); \
    CHECK(s != NULL); \
    s->member = value; \
    END; \
}
/* Stand-in only: reads back a control's or channel's value, as last set (in a drive mode). */
#define GET_ID(name, type, member) \
int name(uint16_t id, type *pValue) \
{ \
    IdState *s; \
    BEGIN; \
    CHECK(pValue != NULL); \
    s = id_state(id); \
    CHECK(s != NULL); \
    *pValue = s->member; \
    END; \
}
#define GET_ID_DM(name, type, member) \
int name(uint16_t id, uint8_t driveMode, type *pValue) \
{ \
    IdState *s; \
    BEGIN; \
    CHECK(driveMode < NUM_DM && pValue != NULL); \
    s = id_state(id); \
    CHECK(s != NULL); \
    *pValue = s->member[driveMode]; \
    END; \
}
#define SET_ID_DM(name, type, member) \
int name(uint16_t id, uint8_t driveMode, type value) \
{ \
    IdState *s; \
    BEGIN; \
    CHECK(driveMode < NUM_DM); \
    s = id_state(id); \
    CHECK(s != NULL); \
    s->member[driveMode] = value; \
    END; \
}
#define ENABLE_SERVO(enableName, disableName, var) \
int enableName(uint8_t servo) \
{ \
    BEGIN; \
    CHECK(servo < NUM_SERVOS); \
    var.enabled = 1; \
    var.servo = servo; \
    END; \
} \
int disableName(void) \
{ \
    BEGIN; \
    var.enabled = 0; \
    END; \
}

static void sleep_ms(uint32_t ms)
{
    struct timespec ts;

    ts.tv_sec = ms / 1000;
    ts.tv_nsec = (long)(ms % 1000) * 1000000L;
    while (nanosleep(&ts, &ts) != 0 && errno == EINTR)
    {
    }
}

/* Finds the settings of a device id, taking a free slot for a new one (lock held). */
static IdState *id_state(uint16_t id)
{
    int i;
    IdState *free_slot = NULL;

    for (i = 0; i < MAX_IDS; i++)
    {
        if (g_ids[i].used && g_ids[i].id == id)
        {
            return &g_ids[i];
        }
        if (!g_ids[i].used && free_slot == NULL)
        {
            free_slot = &g_ids[i];
        }
    }
    if (free_slot != NULL)
    {
        free_slot->used = 1;
        free_slot->id = id;
    }
    return free_slot;
}

static Field *field_find(uint32_t id, int create)
{
    int i;
    Field *free_slot = NULL;

    for (i = 0; i < MAX_FIELDS; i++)
    {
        if (g_fields[i].used && g_fields[i].id == id)
        {
            return &g_fields[i];
        }
        if (!g_fields[i].used && free_slot == NULL)
        {
            free_slot = &g_fields[i];
        }
    }
    if (!create || free_slot == NULL)
    {
        return NULL;
    }
    free_slot->used = 1;
    free_slot->id = id;
    free_slot->len = 0;
    return free_slot;
}

/* Stores a field's bytes (lock held). */
static int field_store(uint32_t id, const void *data, uint32_t len)
{
    Field *f;

    if (len > FIELD_MAX || (len > 0 && data == NULL))
    {
        return ERR_INVALID_PARAM;
    }
    f = field_find(id, 1);
    if (f == NULL)
    {
        return ERR_INVALID_PARAM;
    }
    if (len > 0)
    {
        memcpy(f->data, data, len);
    }
    f->len = len;
    return NO_ERROR;
}

/* ---- Forward programming: the receiver's side ----
 * The app writes each message for the receiver to field 0xB4/0x02 as six bytes: command, bytes
 * used, and two big-endian 16-bit fields. The receiver here has a small menu: a root page with a
 * numeric line, a list line and a line that opens a second page, which has one signed numeric
 * line. Its replies (a length byte, the command, big-endian data) go to the forward-programming
 * callback from a worker thread, as the radio link would deliver them; calling back from inside
 * the field write would deadlock on the library's lock. */

#define FWD_FIELD_ID ((0xB4u << 24) | (0x02u << 8))
#define FWD_ROOT 0x1000
#define FWD_SUB 0x1001
#define FWD_QUEUE 64

enum
{
    RX_NOCMD = 0x00, RX_INITACK = 0x01, RX_NEWPAGE = 0x03, RX_FIELDINFO = 0x04, RX_FIELDVALUE = 0x05,
    RX_TERM = 0x06, RX_CAPABILITIES = 0x08,
    TX_NOCMD = 0x00, TX_REQSES = 0x11, TX_ACKSES = 0x12, TX_NAV = 0x16, TX_FV = 0x18, TX_FV_REQ = 0x19,
    TX_TERM = 0x1F
};

typedef struct
{
    uint16_t page;
    uint8_t line, mode;
    uint16_t prompt, variable;
    int16_t min, max, dflt;
} FwdLine;

/* Prompts and list values are the app's message ids (FwdMsg, FwdMsgPD). */
static const FwdLine g_fwdLines[] =
{
    { FWD_ROOT, 0, 0x00, 137, 0x2001, 0, 100, 50 },
    { FWD_ROOT, 1, 0x0C, 138, 0x2002, 1, 3, 0 },
    { FWD_ROOT, 2, 0x1C, 139, FWD_SUB, 0, 0, 0 },
    { FWD_SUB, 0, 0x84, 140, 0x2003, -100, 100, -20 },
};
#define FWD_LINES (sizeof g_fwdLines / sizeof g_fwdLines[0])

static uint16_t g_fwdValues[FWD_LINES];
static int g_fwdValuesSet;
static uint8_t g_fwdQueue[FWD_QUEUE][16];
static int g_fwdHead, g_fwdCount, g_fwdWorker;
static pthread_cond_t g_fwdWake = PTHREAD_COND_INITIALIZER;

/* Called with g_lock held: queues one reply. */
static void fwd_reply(uint8_t cmd, const uint8_t *data, uint8_t len)
{
    uint8_t *slot;

    if (g_fwdCount == FWD_QUEUE)
    {
        return;
    }
    slot = g_fwdQueue[(g_fwdHead + g_fwdCount++) % FWD_QUEUE];
    slot[0] = (uint8_t)(len + 1);
    slot[1] = cmd;
    memcpy(slot + 2, data, len);
    pthread_cond_signal(&g_fwdWake);
}

static void put16(uint8_t *p, uint16_t v)
{
    p[0] = (uint8_t)(v >> 8);
    p[1] = (uint8_t)v;
}

static void fwd_value(size_t i)
{
    uint8_t d[6];

    put16(d, g_fwdLines[i].page);
    put16(d + 2, g_fwdLines[i].variable);
    put16(d + 4, g_fwdValues[i]);
    fwd_reply(RX_FIELDVALUE, d, sizeof d);
}

/* A page, each of its lines, then the lines' values; an unknown page gets no answer. */
static void fwd_page(uint16_t page)
{
    uint8_t d[14];
    size_t i;

    if (page != FWD_ROOT && page != FWD_SUB)
    {
        return;
    }
    put16(d, page);
    put16(d + 2, (uint16_t)(page == FWD_ROOT ? 136 : 139));
    put16(d + 4, 0);
    put16(d + 6, 0);
    put16(d + 8, (uint16_t)(page == FWD_ROOT ? 0 : FWD_ROOT));
    fwd_reply(RX_NEWPAGE, d, 10);
    for (i = 0; i < FWD_LINES; i++)
    {
        if (g_fwdLines[i].page != page)
        {
            continue;
        }
        put16(d, page);
        d[2] = g_fwdLines[i].line;
        d[3] = g_fwdLines[i].mode;
        put16(d + 4, g_fwdLines[i].prompt);
        put16(d + 6, g_fwdLines[i].variable);
        put16(d + 8, (uint16_t)g_fwdLines[i].min);
        put16(d + 10, (uint16_t)g_fwdLines[i].max);
        put16(d + 12, (uint16_t)g_fwdLines[i].dflt);
        fwd_reply(RX_FIELDINFO, d, 14);
    }
    for (i = 0; i < FWD_LINES; i++)
    {
        if (g_fwdLines[i].page == page && (g_fwdLines[i].mode & 0x1C) != 0x1C)
        {
            fwd_value(i);
        }
    }
}

static void *fwd_main(void *unused)
{
    uint8_t packet[16];
    FwdPgmCb cb;

    (void)unused;
    pthread_mutex_lock(&g_lock);
    for (;;)
    {
        while (g_fwdCount == 0)
        {
            pthread_cond_wait(&g_fwdWake, &g_lock);
        }
        memcpy(packet, g_fwdQueue[g_fwdHead], sizeof packet);
        g_fwdHead = (g_fwdHead + 1) % FWD_QUEUE;
        g_fwdCount--;
        cb = g_initialized ? g_fwdPgmCb : NULL;
        pthread_mutex_unlock(&g_lock);
        if (cb != NULL)
        {
            cb(packet);
        }
        sleep_ms(2);
        pthread_mutex_lock(&g_lock);
    }
    return NULL;
}

/* Called with g_lock held, for each message the app writes to the receiver. */
static void fwd_receive(const uint8_t *msg, uint32_t len)
{
    uint16_t field1, field2;
    uint8_t d[6];
    size_t i;
    pthread_t worker;

    if (len < 6)
    {
        return;
    }
    field1 = (uint16_t)((msg[2] << 8) | msg[3]);
    field2 = (uint16_t)((msg[4] << 8) | msg[5]);
    if (!g_fwdWorker)
    {
        g_fwdWorker = pthread_create(&worker, NULL, fwd_main, NULL) == 0;
        if (g_fwdWorker)
        {
            pthread_detach(worker);
        }
    }
    if (!g_fwdValuesSet)
    {
        for (i = 0; i < FWD_LINES; i++)
        {
            g_fwdValues[i] = (uint16_t)g_fwdLines[i].dflt;
        }
        g_fwdValuesSet = 1;
    }
    switch (msg[0])
    {
    case TX_REQSES:
        put16(d, 0x1F00);
        d[2] = 18;
        d[3] = 1;
        d[4] = 2;
        d[5] = 3;
        fwd_reply(RX_INITACK, d, 6);
        break;
    case TX_ACKSES:
        put16(d, 0);
        put16(d + 2, 0x0206);
        fwd_reply(RX_CAPABILITIES, d, 4);
        fwd_page(FWD_ROOT);
        break;
    case TX_NAV:
        fwd_page(field1);
        break;
    case TX_FV:
    case TX_FV_REQ:
        for (i = 0; i < FWD_LINES; i++)
        {
            if (g_fwdLines[i].variable == field1 && (g_fwdLines[i].mode & 0x1C) != 0x1C)
            {
                if (msg[0] == TX_FV)
                {
                    g_fwdValues[i] = field2;
                }
                fwd_value(i);
            }
        }
        break;
    case TX_NOCMD:
        fwd_reply(RX_NOCMD, d, 0);
        break;
    case TX_TERM:
        fwd_reply(RX_TERM, d, 0);
        break;
    default:
        break;
    }
}

static int field_write(uint32_t id, const void *data, uint32_t len)
{
    BEGIN;
    rc_ = field_store(id, data, len);
    if (rc_ == NO_ERROR && id == FWD_FIELD_ID)
    {
        fwd_receive(data, len);
    }
    END;
}

/* Copies what is stored, zero-fills the rest; returns the length asked for. */
static int field_read(uint32_t id, void *data, uint32_t len)
{
    Field *f;
    uint32_t n;

    BEGIN;
    CHECK((data != NULL || len == 0) && len <= INT32_MAX);
    f = field_find(id, 0);
    n = f == NULL ? 0 : (f->len < len ? f->len : len);
    if (n > 0)
    {
        memcpy(data, f->data, n);
    }
    if (len > n)
    {
        memset((uint8_t *)data + n, 0, len - n);
    }
    rc_ = (int)len;
    END;
}

static int copy_padded(const char *s, uint8_t *buf, int32_t len)
{
    size_t n = strlen(s);

    if (buf == NULL || len <= 0)
    {
        return ERR_INVALID_PARAM;
    }
    memset(buf, 0, (size_t)len);
    memcpy(buf, s, n < (size_t)len ? n : (size_t)len);
    return NO_ERROR;
}

/* ---- Initialization and telemetry ---- */

typedef struct
{
    char *path;
    unsigned generation;
} TelemetryArg;

/* While the library runs, plays the telemetry file each time it is there, then removes it: 1 byte
 * event id, 16 bytes payload per record. */
static void *telemetry_main(void *p)
{
    TelemetryArg *arg = p;
    uint8_t record[1 + TELEMETRY_PAYLOAD];
    uint8_t payload[TELEMETRY_PAYLOAD];
    EventCb cb;
    FILE *file;
    int run = 1;

    while (run)
    {
        file = fopen(arg->path, "rb");
        if (file != NULL)
        {
            remove(arg->path);
        }
        while (file != NULL && fread(record, 1, sizeof record, file) == sizeof record)
        {
            pthread_mutex_lock(&g_lock);
            cb = g_telemetryCb;
            pthread_mutex_unlock(&g_lock);
            if (cb != NULL)
            {
                memcpy(payload, record + 1, sizeof payload);
                cb((int32_t)record[0], payload);
            }
            sleep_ms(TELEMETRY_GAP_MS);
        }
        if (file != NULL)
        {
            fclose(file);
        }
        sleep_ms(TELEMETRY_POLL_MS);
        pthread_mutex_lock(&g_lock);
        run = g_initialized && g_generation == arg->generation;
        pthread_mutex_unlock(&g_lock);
    }
    free(arg->path);
    free(arg);
    return NULL;
}

static int lib_init(EventCb eventCb, EventCb telemetryCb)
{
    const char *path = getenv("SG3_TELEMETRY_FILE");
    TelemetryArg *arg;

    pthread_mutex_lock(&g_lock);
    g_eventCb = eventCb;
    g_telemetryCb = telemetryCb;
    g_initialized = 1;
    /* The telemetry file is watched from the first start at which the variable names one. */
    if (!g_threadActive)
    {
        arg = (path != NULL && *path != '\0') ? malloc(sizeof *arg) : NULL;
        if (arg != NULL)
        {
            arg->path = strdup(path);
            arg->generation = g_generation;
            g_threadActive = arg->path != NULL && pthread_create(&g_thread, NULL, telemetry_main, arg) == 0;
            if (!g_threadActive)
            {
                free(arg->path);
                free(arg);
            }
        }
    }
    pthread_mutex_unlock(&g_lock);
    return NO_ERROR;
}

int initLibSG3(const char *portName, int32_t baudrate, EventCb eventCallback, EventCb telemetryCallback)
{
    (void)portName;
    (void)baudrate;
    return lib_init(eventCallback, telemetryCallback);
}

int initLibSG3_Ex(const char *uartPortName, int32_t uartBaudRate, const char *usbPortName,
    int32_t usbBaudRate, EventCb callback, EventCb telemetryCallback)
{
    (void)uartPortName;
    (void)uartBaudRate;
    (void)usbPortName;
    (void)usbBaudRate;
    return lib_init(callback, telemetryCallback);
}

int initLibSG3_Ex2(const char *uartPortName, int32_t uartBaudRate, const char *usbPortName,
    const char *usbPortName2, int32_t usbBaudRate, EventCb callback, EventCb telemetryCallback)
{
    (void)uartPortName;
    (void)uartBaudRate;
    (void)usbPortName;
    (void)usbPortName2;
    (void)usbBaudRate;
    return lib_init(callback, telemetryCallback);
}

void termLibSG3(void)
{
    pthread_t thread;
    int active;

    pthread_mutex_lock(&g_lock);
    g_initialized = 0;
    g_generation++;
    active = g_threadActive;
    thread = g_thread;
    g_threadActive = 0;
    pthread_mutex_unlock(&g_lock);
    if (active)
    {
        if (pthread_equal(thread, pthread_self()))
        {
            pthread_detach(thread);
        }
        else
        {
            pthread_join(thread, NULL);
        }
    }
}

void refreshLibSG3(void)
{
    EventCb eventCb;
    EventCb telemetryCb;

    termLibSG3();
    pthread_mutex_lock(&g_lock);
    eventCb = g_eventCb;
    telemetryCb = g_telemetryCb;
    pthread_mutex_unlock(&g_lock);
    lib_init(eventCb, telemetryCb);
}

int setForwardProgrammingCallback(FwdPgmCb callback)
{
    BEGIN;
    g_fwdPgmCb = callback;
    END;
}

/* ---- The transmitter's controls (stand-in only) ----
 * The host works the controls through the standin_ exports: each changes what the device
 * reports, then queues the events a device sends for it. A worker thread sends them to the event
 * callback, each after its delay, as the device's own thread would; calling back from the
 * caller's thread could deadlock on the library's lock. */

#define EVENT_PRIMARY_TRIM 1
#define EVENT_BUTTON 2
#define EVENT_DRIVE_MODE_CHG 3
#define EVENT_SHUTDOWN_CONFIG 6
#define INPUT_QUEUE 64
#define CLICK_MS 100

typedef struct
{
    int32_t eventId;
    uint32_t delayMs;
    uint8_t payload[8];
} InputEvent;

/* The app's TrimEvent: its first five bytes. */
typedef struct
{
    uint8_t switchId;
    int8_t direction;
    int16_t value;
    int8_t percent;
} TrimEvent;

static InputEvent g_inputQueue[INPUT_QUEUE];
static int g_inputHead, g_inputCount, g_inputWorker;
static pthread_cond_t g_inputWake = PTHREAD_COND_INITIALIZER;

static void *input_main(void *unused)
{
    InputEvent event;
    EventCb cb;

    (void)unused;
    pthread_mutex_lock(&g_lock);
    for (;;)
    {
        while (g_inputCount == 0)
        {
            pthread_cond_wait(&g_inputWake, &g_lock);
        }
        event = g_inputQueue[g_inputHead];
        g_inputHead = (g_inputHead + 1) % INPUT_QUEUE;
        g_inputCount--;
        pthread_mutex_unlock(&g_lock);
        sleep_ms(event.delayMs);
        pthread_mutex_lock(&g_lock);
        cb = g_initialized ? g_eventCb : NULL;
        pthread_mutex_unlock(&g_lock);
        if (cb != NULL)
        {
            cb(event.eventId, event.payload);
        }
        pthread_mutex_lock(&g_lock);
    }
    return NULL;
}

/* Called with g_lock held: starts the worker the first time; true when count events fit. */
static int input_room(int count)
{
    pthread_t worker;

    if (!g_inputWorker)
    {
        g_inputWorker = pthread_create(&worker, NULL, input_main, NULL) == 0;
        if (g_inputWorker)
        {
            pthread_detach(worker);
        }
    }
    return g_inputWorker && count > 0 && count <= INPUT_QUEUE - g_inputCount;
}

/* Called with g_lock held, after input_room: queues one event, sent delayMs after the one before. */
static void input_queue(int32_t eventId, uint32_t delayMs, const void *payload, size_t len)
{
    InputEvent *slot = &g_inputQueue[(g_inputHead + g_inputCount++) % INPUT_QUEUE];

    slot->eventId = eventId;
    slot->delayMs = delayMs;
    memset(slot->payload, 0, sizeof slot->payload);
    memcpy(slot->payload, payload, len);
    pthread_cond_signal(&g_inputWake);
}

/* Stand-in only: the power button clicked clicks times, CLICK_MS apart; each click a press (0)
 * and, half way to the next, a release (1). */
int standin_clickPower(int32_t clicks)
{
    uint8_t state;
    int32_t i;

    BEGIN;
    CHECK(clicks > 0 && clicks <= INPUT_QUEUE / 2 && input_room(2 * clicks));
    for (i = 0; i < clicks; i++)
    {
        state = 0;
        input_queue(EVENT_SHUTDOWN_CONFIG, i == 0 ? 0 : CLICK_MS / 2, &state, 1);
        state = 1;
        input_queue(EVENT_SHUTDOWN_CONFIG, CLICK_MS / 2, &state, 1);
    }
    END;
}

/* Stand-in only: a button or switch (a device id) moved to a position. */
int standin_setButton(uint8_t switchId, uint8_t position)
{
    uint8_t payload[2];

    BEGIN;
    CHECK(input_room(1));
    payload[0] = switchId;
    payload[1] = position;
    input_queue(EVENT_BUTTON, 0, payload, sizeof payload);
    END;
}

/* Stand-in only: a trim moved to value in the current drive mode, where getTrimCurrentValue
 * reads it. The event gives the direction it moved (1, -1 or 0) and the value, also as a
 * percent (the value, within a signed byte). */
int standin_setTrim(uint8_t trimId, int16_t value)
{
    IdState *s;
    TrimEvent event;

    BEGIN;
    s = id_state(trimId);
    CHECK(s != NULL && input_room(1));
    memset(&event, 0, sizeof event);
    event.switchId = trimId;
    event.direction = (int8_t)(value > s->trimValue[dev.currentDriveMode] ? 1
        : value < s->trimValue[dev.currentDriveMode] ? -1 : 0);
    event.value = value;
    event.percent = (int8_t)(value > INT8_MAX ? INT8_MAX : value < INT8_MIN ? INT8_MIN : value);
    s->trimValue[dev.currentDriveMode] = value;
    input_queue(EVENT_PRIMARY_TRIM, 0, &event, sizeof event);
    END;
}

/* Stand-in only: the drive mode switch moved to driveMode (what getCurrentDriveMode answers). */
int standin_setDriveMode(uint8_t driveMode)
{
    BEGIN;
    CHECK(driveMode < NUM_DM && input_room(1));
    dev.currentDriveMode = driveMode;
    input_queue(EVENT_DRIVE_MODE_CHG, 0, &driveMode, 1);
    END;
}

/* Stand-in only: switch slot (0 to 5, as getAllSwitchTrimData reports them) at a position. */
int standin_setSwitch(uint8_t slot, uint8_t position)
{
    BEGIN;
    CHECK(slot < 6);
    dev.switchBits = (dev.switchBits & ~((uint64_t)0xFF << (8 * slot))) | ((uint64_t)position << (8 * slot));
    END;
}

/* Stand-in only: the output the device reports for a channel (getAllChannelMonitorData). */
int standin_setChannel(uint8_t channel, uint16_t value)
{
    BEGIN;
    CHECK(channel < NUM_SERVOS);
    g_monitor[channel] = value;
    END;
}

/* ---- Identity ---- */

int getSG3SurfaceLibraryVersion(uint8_t *maj, uint8_t *min, uint8_t *bld)
{
    if (maj == NULL || min == NULL || bld == NULL)
    {
        return ERR_INVALID_PARAM;
    }
    *maj = 2;
    *min = 1;
    *bld = 0;
    return NO_ERROR;
}

int getSG3ProtocolVersion(uint8_t *version, uint8_t local)
{
    (void)local;
    BEGIN;
    CHECK(version != NULL);
    *version = 3;
    END;
}

int getFieldIDProtocolVersion(uint8_t *version, uint8_t local)
{
    (void)local;
    BEGIN;
    CHECK(version != NULL);
    *version = 2;
    END;
}

int getSerialNumber(uint8_t *pBuffer, int32_t bufLen)
{
    BEGIN;
    rc_ = copy_padded(SERIAL, pBuffer, bufLen);
    END;
}

int getFormattedSerialNumber(uint8_t *pBuffer, int32_t bufLen)
{
    BEGIN;
    rc_ = copy_padded(SERIAL_FORMATTED, pBuffer, bufLen);
    END;
}

int getRFPID(uint8_t *pBuffer, int32_t bufLen)
{
    BEGIN;
    rc_ = copy_padded(RF_PID, pBuffer, bufLen);
    END;
}

GET_CONST(getProductCode, 0x30)
GET_CONST(getFirmwareMajorVersion, 1)
GET_CONST(getFirmwareMinorVersion, 4)
GET_CONST(getFirmwareBuildVersion, 7)

void libsg3_waitMilliseconds(uint32_t inTimeout)
{
    sleep_ms(inTimeout);
}

/* ---- Binding and RF ---- */

/* The receiver binds with the type that the frame rate asked for names. */
int startBind(void)
{
    static const uint8_t bindTypes[] = { 5 /* Spektrum5 */, 4 /* Spektrum11 */, 2 /* DSMX */, 7 /* FuturusTrans */ };

    BEGIN;
    if (dev.frameRate < sizeof bindTypes)
    {
        dev.bindType = bindTypes[dev.frameRate];
    }
    dev.bindState = 2;
    END;
}

GET_G(getBindStatus, uint8_t, dev.bindState)
GET_G(getBindType, uint8_t, dev.bindType)
SET_G(setBindType, uint8_t, dev.bindType)
GET_G(getRFMode, uint8_t, dev.bindType)
SET_G(setFrameRate, uint8_t, dev.frameRate)
/* Stand-in only: the frame rate, as last set. */
GET_G(getFrameRate, uint8_t, dev.frameRate)

int setDModeAnalog(uint8_t index, int16_t value)
{
    BEGIN;
    CHECK(index < NUM_DMODE);
    dev.dModeAnalog[index] = value;
    END;
}

int enableRFCommunications(uint8_t enabled)
{
    BEGIN;
    dev.rfEnabled = enabled;
    rc_ = field_store(RF_FIELD_ID, &enabled, 1);
    END;
}

/* ---- Calibration, factory, firmware ---- */

int getGlueData(GlueData *pData)
{
    int i;

    BEGIN;
    CHECK(pData != NULL);
    pData->GlueVersion = 1;
    pData->GlueSwitchData = dev.switchBits;
    for (i = 0; i < NUM_GLUE; i++)
    {
        pData->Channels[i] = dev.calNeutral[i];
    }
    END;
}

int setCalibration(uint8_t calibIdx, int16_t max, int16_t min, int16_t neutral)
{
    BEGIN;
    CHECK(calibIdx < NUM_GLUE);
    dev.calMax[calibIdx] = max;
    dev.calMin[calibIdx] = min;
    dev.calNeutral[calibIdx] = neutral;
    END;
}

int isFactoryMode(void)
{
    return 0;
}

int isFactoryTestRequired(void)
{
    const char *v = getenv("SG3_FACTORY_TEST");

    BEGIN;
    rc_ = (v != NULL && strcmp(v, "1") == 0) ? 1 : 0;
    END;
}

GET_G(getSystemRegion, uint8_t, dev.region)
SET_G(setSystemRegion, uint8_t, dev.region)

int executeBootloader(void)
{
    BEGIN;
    END;
}

uint8_t getFWMode(void)
{
    return 0;
}

/* The size of the firmware image last taken. */
static int32_t g_firmwareSize;

/* Takes the image in ten parts, reporting the percent taken after each. */
int updateUsingSaxFile(const void *fileContents, int32_t fileSize, ProgressCb progressCallback)
{
    int rc = NO_ERROR;

    pthread_mutex_lock(&g_lock);
    if (!g_initialized)
    {
        rc = ERR_NOT_INITIALIZED;
    }
    else if (fileSize <= 0 || fileContents == NULL)
    {
        rc = ERR_INVALID_PARAM;
    }
    pthread_mutex_unlock(&g_lock);
    if (rc != NO_ERROR)
    {
        return rc;
    }
    for (int part = 1; part <= 10 && progressCallback != NULL; part++)
    {
        progressCallback(part * 10);
    }
    pthread_mutex_lock(&g_lock);
    g_firmwareSize = fileSize;
    pthread_mutex_unlock(&g_lock);
    return NO_ERROR;
}

/* Stand-in only: the size of the firmware image last taken (0 for none). */
int32_t getFirmwareImageSize(void)
{
    return g_firmwareSize;
}

/* ---- Model, drive modes, switches ---- */

SET_G(setModelMatchID, uint8_t, dev.modelMatchId)
GET_G(getModelMatchID, uint8_t, dev.modelMatchId)
SET_G(setDriveModeSwitch, uint16_t, dev.driveModeSwitch)
/* Stand-in only: the drive mode switch's control, as last set. */
GET_G(getDriveModeSwitch, uint16_t, dev.driveModeSwitch)
GET_G(getCurrentDriveMode, uint8_t, dev.currentDriveMode)

int setDriveModeTable(const uint8_t *pValue)
{
    BEGIN;
    CHECK(pValue != NULL);
    memcpy(dev.driveModeTable, pValue, NUM_DM);
    END;
}

/* The stand-in's own read-back of the drive mode table. */
int getDriveModeTable(uint8_t *pValue)
{
    BEGIN;
    CHECK(pValue != NULL);
    memcpy(pValue, dev.driveModeTable, NUM_DM);
    END;
}

int setSwitchIsToggle(uint8_t switchID, int32_t value)
{
    BEGIN;
    dev.switchToggle[switchID] = value != 0;
    END;
}

int field_setVSwitchCurrentPosition(uint16_t switchID, uint8_t pos)
{
    BEGIN;
    CHECK(switchID >= VSWITCH_FIRST && switchID < VSWITCH_FIRST + NUM_VSWITCH);
    dev.vSwitch[switchID - VSWITCH_FIRST] = pos;
    END;
}

int field_getVSwitchCurrentPosition(uint16_t switchID, uint8_t *pos)
{
    BEGIN;
    CHECK(switchID >= VSWITCH_FIRST && switchID < VSWITCH_FIRST + NUM_VSWITCH && pos != NULL);
    *pos = dev.vSwitch[switchID - VSWITCH_FIRST];
    END;
}

int field_setSoftSwitch(uint8_t index, uint8_t pos)
{
    BEGIN;
    CHECK(index < NUM_SOFTSW);
    dev.softSwitch[index] = pos;
    END;
}

int field_getSoftSwitch(uint8_t index, uint8_t *pos)
{
    BEGIN;
    CHECK(index < NUM_SOFTSW && pos != NULL);
    *pos = dev.softSwitch[index];
    END;
}

/* ---- Launch control ---- */

SET_G(setLaunchStartId, uint16_t, dev.launchStartId)
SET_G(setLaunchBoostId, uint16_t, dev.launchBoostId)
SET_G(setLaunchCurveSelectId, uint16_t, dev.launchCurveSelectId)
SET_G(setLaunchCurveSelectManual, uint8_t, dev.launchCurveSelectManual)
SET_G(setLaunchActivePositionsStart, uint16_t, dev.launchActiveStart)
SET_G(setLaunchActivePositionsBoost, uint16_t, dev.launchActiveBoost)
SET_G(setLaunchBoost, int16_t, dev.launchBoost)
SET_G(setLaunchJumpToDisplay, uint8_t, dev.launchJumpToDisplay)
SET_G(setLaunchAlert, uint8_t, dev.launchAlert)
/* Stand-in only: the launch control, the curve picked without a control and the boost, as last set. */
GET_G(getLaunchStartId, uint16_t, dev.launchStartId)
GET_G(getLaunchCurveSelectManual, uint8_t, dev.launchCurveSelectManual)
GET_G(getLaunchBoost, int16_t, dev.launchBoost)

#define SET_LAUNCH(name, type, member) \
int name(uint8_t curveIdx, type value) \
{ \
    BEGIN; \
    CHECK(curveIdx < NUM_LAUNCH); \
    dev.launch[curveIdx].member = value; \
    END; \
}

SET_LAUNCH(setLaunchCurveConditionId, uint16_t, conditionId)
SET_LAUNCH(setLaunchCurveStepsActive, uint8_t, stepsActive)
SET_LAUNCH(setLaunchCurveActivePositions, uint16_t, activePositions)
SET_LAUNCH(setLaunchCurveSpeed, uint32_t, speed)

/* Stand-in only: a launch curve's points in use and its speed, as last set. */
int getLaunchCurve(uint8_t curveIdx, uint8_t *pStepsActive, uint32_t *pSpeed)
{
    BEGIN;
    CHECK(curveIdx < NUM_LAUNCH && pStepsActive != NULL && pSpeed != NULL);
    *pStepsActive = dev.launch[curveIdx].stepsActive;
    *pSpeed = dev.launch[curveIdx].speed;
    END;
}

int setLaunchCurveTripPosition(uint8_t curveIdx, const int16_t *pValue)
{
    BEGIN;
    CHECK(curveIdx < NUM_LAUNCH && pValue != NULL);
    memcpy(dev.launch[curveIdx].trip, pValue, sizeof dev.launch[curveIdx].trip);
    END;
}

int setLaunchCurveTarget(uint8_t curveIdx, const int16_t *pValue)
{
    BEGIN;
    CHECK(curveIdx < NUM_LAUNCH && pValue != NULL);
    memcpy(dev.launch[curveIdx].target, pValue, sizeof dev.launch[curveIdx].target);
    END;
}

/* ---- Lights ---- */

int setLightbarColor(uint8_t colorIdx, uint8_t red, uint8_t green, uint8_t blue, uint8_t brightness)
{
    BEGIN;
    CHECK(colorIdx < NUM_LIGHTBAR);
    dev.lightbar[colorIdx][0] = red;
    dev.lightbar[colorIdx][1] = green;
    dev.lightbar[colorIdx][2] = blue;
    dev.lightbar[colorIdx][3] = brightness;
    END;
}

/* Stand-in only: a lightbar colour and its brightness, as last set. */
int getLightbarColor(uint8_t colorIdx, uint8_t *pRed, uint8_t *pGreen, uint8_t *pBlue, uint8_t *pBrightness)
{
    BEGIN;
    CHECK(colorIdx < NUM_LIGHTBAR && pRed != NULL && pGreen != NULL && pBlue != NULL && pBrightness != NULL);
    *pRed = dev.lightbar[colorIdx][0];
    *pGreen = dev.lightbar[colorIdx][1];
    *pBlue = dev.lightbar[colorIdx][2];
    *pBrightness = dev.lightbar[colorIdx][3];
    END;
}

SET_G(setFlashlightState, uint8_t, dev.flashlight)
GET_G(getFlashlightState, uint8_t, dev.flashlight)

/* ---- Monitoring ---- */

int getOutputValue(uint16_t device, int16_t *value)
{
    IdState *s;

    BEGIN;
    CHECK(value != NULL);
    s = id_state(device);
    CHECK(s != NULL);
    *value = s->output;
    END;
}

int getAllChannelMonitorData(uint16_t *pChannelBuffer)
{
    BEGIN;
    CHECK(pChannelBuffer != NULL);
    memcpy(pChannelBuffer, g_monitor, sizeof g_monitor);
    END;
}

int getAllSwitchTrimData(uint8_t *pSwitchBuffer, uint8_t *pTrimBuffer, uint8_t *pSeqBuffer)
{
    int i;

    BEGIN;
    CHECK(pSwitchBuffer != NULL && pTrimBuffer != NULL && pSeqBuffer != NULL);
    for (i = 0; i < 6; i++)
    {
        pSwitchBuffer[i] = (uint8_t)(dev.switchBits >> (8 * i));
    }
    memcpy(pTrimBuffer, dev.trimBytes, sizeof dev.trimBytes);
    memcpy(pSeqBuffer, dev.seqBytes, sizeof dev.seqBytes);
    END;
}

uint8_t setHeartbeatEnabled(uint8_t enable)
{
    uint8_t ok;

    pthread_mutex_lock(&g_lock);
    ok = (uint8_t)g_initialized;
    if (ok)
    {
        dev.heartbeat = enable;
    }
    pthread_mutex_unlock(&g_lock);
    return ok;
}

/* ---- Servos ---- */

SET_SERVO(setServoSubTrim, int16_t, subTrim)
SET_SERVO(setServoTravelLimitHigh, int16_t, limitHigh)
SET_SERVO(setServoTravelLimitLow, int16_t, limitLow)
SET_SERVO(setServoReverse, uint8_t, reverse)
SET_SERVO(setServoSpeedOTFId, uint16_t, speedOtf)
SET_SERVO(setServoTrimId, uint16_t, trimId)
SET_SERVO(setServoSourceId, uint16_t, sourceId)
SET_SERVO(setServoVSource, uint8_t, vSource)

GET_SERVO(getServoSpeedOTFId, uint16_t, speedOtf)
GET_SERVO(getServoReverse, uint8_t, reverse)
GET_SERVO(getServoSourceId, uint16_t, sourceId)

/* Stand-in only: a servo's subtrim and travel limits, as last set. */
int getServoTravel(uint8_t servo, int16_t *pSubTrim, int16_t *pHigh, int16_t *pLow)
{
    BEGIN;
    CHECK(servo < NUM_SERVOS && pSubTrim != NULL && pHigh != NULL && pLow != NULL);
    *pSubTrim = dev.servo[servo].subTrim;
    *pHigh = dev.servo[servo].limitHigh;
    *pLow = dev.servo[servo].limitLow;
    END;
}

int setServoSpeedValue(uint8_t servoIdx, uint8_t driveMode, int16_t speed)
{
    BEGIN;
    CHECK(servoIdx < NUM_SERVOS && driveMode < NUM_DM);
    dev.servo[servoIdx].speed[driveMode] = speed;
    END;
}

int getServoSpeedValue(uint8_t servoIdx, uint8_t driveMode, int16_t *speed)
{
    BEGIN;
    CHECK(servoIdx < NUM_SERVOS && driveMode < NUM_DM && speed != NULL);
    *speed = dev.servo[servoIdx].speed[driveMode];
    END;
}

/* Servos 0 and 1 are the throttle's and the steering's, no aux channel's. */
int resetAuxChannelToDefaults(uint8_t servo)
{
    BEGIN;
    CHECK(servo >= 2 && servo < NUM_SERVOS);
    memset(&dev.servo[servo], 0, sizeof dev.servo[servo]);
    END;
}

/* ---- Curves, expo, trims (per device id) ---- */

SET_ID_DM(setChannelCurveType, uint8_t, curveType)

int setChannelCurve(uint16_t curveId, uint8_t driveMode, uint8_t points, const int16_t *xValues,
    const int16_t *yValues)
{
    IdState *s;

    BEGIN;
    CHECK(driveMode < NUM_DM && xValues != NULL && yValues != NULL);
    s = id_state(curveId);
    CHECK(s != NULL);
    s->curve[driveMode].points = points;
    memcpy(s->curve[driveMode].x, xValues, sizeof s->curve[driveMode].x);
    memcpy(s->curve[driveMode].y, yValues, sizeof s->curve[driveMode].y);
    END;
}

GET_ID_DM(getChannelCurveType, uint8_t, curveType)

/* Stand-in only: a channel's custom curve, as last set. */
int getChannelCurve(uint16_t curveId, uint8_t driveMode, uint8_t *pPoints, int16_t *xValues, int16_t *yValues)
{
    IdState *s;

    BEGIN;
    CHECK(driveMode < NUM_DM && pPoints != NULL && xValues != NULL && yValues != NULL);
    s = id_state(curveId);
    CHECK(s != NULL);
    *pPoints = s->curve[driveMode].points;
    memcpy(xValues, s->curve[driveMode].x, sizeof s->curve[driveMode].x);
    memcpy(yValues, s->curve[driveMode].y, sizeof s->curve[driveMode].y);
    END;
}

SET_ID(setExpoOTFId, uint16_t, expoOtf)

GET_ID_DM(getTrimSteps, uint8_t, trimSteps)
GET_ID(getExpoOTFId, uint16_t, expoOtf)

int setExpoRates(uint16_t expoID, uint8_t driveMode, int16_t rightThrottle, int16_t leftBrake)
{
    IdState *s;

    BEGIN;
    CHECK(driveMode < NUM_DM);
    s = id_state(expoID);
    CHECK(s != NULL);
    s->expoRight[driveMode] = rightThrottle;
    s->expoLeft[driveMode] = leftBrake;
    END;
}

int getExpoRates(uint16_t expoID, uint8_t driveMode, int16_t *right, int16_t *left)
{
    IdState *s;

    BEGIN;
    CHECK(driveMode < NUM_DM && right != NULL && left != NULL);
    s = id_state(expoID);
    CHECK(s != NULL);
    *right = s->expoRight[driveMode];
    *left = s->expoLeft[driveMode];
    END;
}

SET_ID(setTrimCommonMode, uint8_t, trimCommon)

int setTrimControl(uint16_t trimID, uint8_t numPositions, uint8_t isMomentary, uint8_t isReversed,
    uint8_t isCyclic, uint8_t isLinear)
{
    IdState *s;

    BEGIN;
    s = id_state(trimID);
    CHECK(s != NULL);
    s->trimControl[0] = numPositions;
    s->trimControl[1] = isMomentary;
    s->trimControl[2] = isReversed;
    s->trimControl[3] = isCyclic;
    s->trimControl[4] = isLinear;
    END;
}

SET_ID_DM(setTrimSteps, uint8_t, trimSteps)

int getTrimCurrentValue(uint16_t trimID, uint8_t driveMode, int16_t *pValue)
{
    IdState *s;

    BEGIN;
    CHECK(driveMode < NUM_DM && pValue != NULL);
    s = id_state(trimID);
    CHECK(s != NULL);
    *pValue = s->trimValue[driveMode];
    END;
}

SET_ID_DM(setTrimCurrentValue, int16_t, trimValue)
SET_ID(setCenterReportAlarm, uint8_t, centerAlarm)

int getCenterReportAlarm(uint16_t analogID, uint8_t *pValue)
{
    IdState *s;

    BEGIN;
    CHECK(pValue != NULL);
    s = id_state(analogID);
    CHECK(s != NULL);
    *pValue = s->centerAlarm;
    END;
}

/* ---- Mixing ---- */

#define MIX_OK(id) ((id) >= MIX_FIRST && (id) < MIX_FIRST + NUM_MIX)

int setPMixButtonActivation(uint16_t pmixID, uint16_t switchID, uint16_t activePositions)
{
    BEGIN;
    CHECK(MIX_OK(pmixID));
    dev.mix[pmixID - MIX_FIRST].switchId = switchID;
    dev.mix[pmixID - MIX_FIRST].activePositions = activePositions;
    END;
}

int setPMixDriveModeActivation(uint16_t pmixID, uint16_t activeDriveModes)
{
    BEGIN;
    CHECK(MIX_OK(pmixID));
    dev.mix[pmixID - MIX_FIRST].driveModes = activeDriveModes;
    END;
}

int setPMix(uint16_t pmixID, uint16_t inputID, uint8_t trimIncluded, uint16_t outChan, int16_t mixRight,
    int16_t mixLeft)
{
    MixState *m;

    BEGIN;
    CHECK(MIX_OK(pmixID));
    m = &dev.mix[pmixID - MIX_FIRST];
    m->inputId = inputID;
    m->trimIncluded = trimIncluded;
    m->outChan = outChan;
    m->right = mixRight;
    m->left = mixLeft;
    END;
}

/* Stand-in only: what a mix slot mixes, as last set. */
int getPMix(uint16_t pmixID, uint16_t *inputID, uint8_t *trimIncluded, uint16_t *outChan, int16_t *mixRight,
    int16_t *mixLeft)
{
    MixState *m;

    BEGIN;
    CHECK(MIX_OK(pmixID) && inputID != NULL && trimIncluded != NULL && outChan != NULL && mixRight != NULL
        && mixLeft != NULL);
    m = &dev.mix[pmixID - MIX_FIRST];
    *inputID = m->inputId;
    *trimIncluded = m->trimIncluded;
    *outChan = m->outChan;
    *mixRight = m->right;
    *mixLeft = m->left;
    END;
}

/* ---- Drive mode settings ---- */

SET_DM(setThrottleRate, int16_t, throttleRate)
GET_DM(getThrottleRate, int16_t, throttleRate)
SET_DM(setBrakeRate, int16_t, brakeRate)
GET_DM(getBrakeRate, int16_t, brakeRate)
SET_G(setThrottleRateOTFId, uint16_t, dev.throttleRateOtf)
SET_G(setBrakeRateOTFId, uint16_t, dev.brakeRateOtf)
GET_G(getThrottleRateOTFId, uint16_t, dev.throttleRateOtf)
GET_G(getBrakeRateOTFId, uint16_t, dev.brakeRateOtf)
SET_G(setSteeringOverrideRate, int16_t, dev.steeringOverrideRate)
GET_G(getSteeringOverrideRate, int16_t, dev.steeringOverrideRate)
SET_G(setSteeringOverrideOTFId, uint16_t, dev.steeringOverrideOtf)
GET_G(getSteeringOverrideOTFId, uint16_t, dev.steeringOverrideOtf)
SET_G(setROSSOTFId, uint16_t, dev.rossOtf)
GET_G(getROSSOTFId, uint16_t, dev.rossOtf)
SET_G(setIdleUpOTFId, uint16_t, dev.idleUpOtf)
SET_G(setIdleUpValue, uint8_t, dev.dm[dev.currentDriveMode].idleUp)
GET_DM(getIdleUpValue, uint8_t, idleUp)
ENABLE_SERVO(enableMOA, disableMOA, dev.moa)
SET_G(setMoaOTFId, uint16_t, dev.moaOtf)
SET_DM(setMoaRearRate, int16_t, moaRearRate)
GET_DM(getMoaRearRate, int16_t, moaRearRate)

int setABSParameters(uint8_t driveMode, uint8_t pulses, int16_t point, int16_t width, uint8_t delay)
{
    BEGIN;
    CHECK(driveMode < NUM_DM);
    dev.dm[driveMode].absPulses = pulses;
    dev.dm[driveMode].absPoint = point;
    dev.dm[driveMode].absWidth = width;
    dev.dm[driveMode].absDelay = delay;
    END;
}

int getABSParameters(uint8_t driveMode, uint8_t *pulses, int16_t *point, int16_t *width, uint8_t *delay)
{
    BEGIN;
    CHECK(driveMode < NUM_DM && pulses != NULL && point != NULL && width != NULL && delay != NULL);
    *pulses = dev.dm[driveMode].absPulses;
    *point = dev.dm[driveMode].absPoint;
    *width = dev.dm[driveMode].absWidth;
    *delay = dev.dm[driveMode].absDelay;
    END;
}

SET_DM(setAbsEnabled, uint8_t, absEnabled)
SET_DM(setTractionEnabled, uint8_t, tractionEnabled)
SET_G(setTractionCutoffPct, int16_t, dev.dm[dev.currentDriveMode].tractionCutoff)
GET_DM(getTractionCutoffPct, int16_t, tractionCutoff)
SET_DM(setTractionRampRate, int16_t, tractionRamp)
GET_DM(getTractionRampRate, int16_t, tractionRamp)
SET_G(setTractionOTFId, uint16_t, dev.tractionOtf)
ENABLE_SERVO(enableIndependentBrake, disableIndependentBrake, dev.independentBrake)
ENABLE_SERVO(enableROSS, disableROSS, dev.ross)

int setSteeringRates(uint8_t driveMode, int16_t left, int16_t right)
{
    BEGIN;
    CHECK(driveMode < NUM_DM);
    dev.dm[driveMode].steerLeft = left;
    dev.dm[driveMode].steerRight = right;
    END;
}

int getSteeringRates(uint8_t driveMode, int16_t *left, int16_t *right)
{
    BEGIN;
    CHECK(driveMode < NUM_DM && left != NULL && right != NULL);
    *left = dev.dm[driveMode].steerLeft;
    *right = dev.dm[driveMode].steerRight;
    END;
}

SET_G(setSteeringRateOTFId, uint16_t, dev.steeringRateOtf)
GET_G(getSteeringRateOTFId, uint16_t, dev.steeringRateOtf)
ENABLE_SERVO(enableDualSteering, disableDualSteering, dev.dualSteering)
ENABLE_SERVO(enableAWS, disableAWS, dev.aws)

/* Stand-in only: whether a mixing function is on, and the servo it drives. */
#define GET_ASSIGNMENT(name, var) \
int name(uint8_t *pEnabled, uint8_t *pServo) \
{ \
    BEGIN; \
    CHECK(pEnabled != NULL && pServo != NULL); \
    *pEnabled = var.enabled; \
    *pServo = var.servo; \
    END; \
}
GET_ASSIGNMENT(getMOA, dev.moa)
GET_ASSIGNMENT(getIndependentBrake, dev.independentBrake)
GET_ASSIGNMENT(getDualSteering, dev.dualSteering)
GET_ASSIGNMENT(getROSS, dev.ross)
GET_ASSIGNMENT(getAWS, dev.aws)

int setAWSSettings(uint8_t driveMode, uint8_t awsMode, uint8_t trim, int16_t right, int16_t left)
{
    BEGIN;
    CHECK(driveMode < NUM_DM);
    dev.dm[driveMode].awsMode = awsMode;
    dev.dm[driveMode].awsTrim = trim;
    dev.dm[driveMode].awsRight = right;
    dev.dm[driveMode].awsLeft = left;
    END;
}

int getAWSSettings(uint8_t driveMode, uint8_t *awsMode, uint8_t *trim, int16_t *right, int16_t *left)
{
    BEGIN;
    CHECK(driveMode < NUM_DM && awsMode != NULL && trim != NULL && right != NULL && left != NULL);
    *awsMode = dev.dm[driveMode].awsMode;
    *trim = dev.dm[driveMode].awsTrim;
    *right = dev.dm[driveMode].awsRight;
    *left = dev.dm[driveMode].awsLeft;
    END;
}

int enableAVC(void)
{
    BEGIN;
    dev.avcEnabled = 1;
    END;
}

int disableAVC(void)
{
    BEGIN;
    dev.avcEnabled = 0;
    END;
}

int setAVCCfg(uint16_t steeringGainOTFID, uint16_t throttleGainOTFID, uint16_t steeringPriorityOTFID)
{
    BEGIN;
    dev.avcSteeringGainOtf = steeringGainOTFID;
    dev.avcThrottleGainOtf = throttleGainOTFID;
    dev.avcSteeringPriorityOtf = steeringPriorityOTFID;
    END;
}

int setAVCValues(uint8_t driveMode, uint8_t avcEnabled, int8_t steeringGain, int8_t throttleGain,
    int8_t steeringPriority)
{
    BEGIN;
    CHECK(driveMode < NUM_DM);
    dev.dm[driveMode].avcEnabled = avcEnabled;
    dev.dm[driveMode].avcSteeringGain = steeringGain;
    dev.dm[driveMode].avcThrottleGain = throttleGain;
    dev.dm[driveMode].avcSteeringPriority = steeringPriority;
    END;
}

int getAVCValues(uint8_t driveMode, uint8_t *state, int8_t *steeringGain, int8_t *throttleGain,
    int8_t *steeringPriority)
{
    BEGIN;
    CHECK(driveMode < NUM_DM && state != NULL && steeringGain != NULL && throttleGain != NULL
        && steeringPriority != NULL);
    *state = dev.dm[driveMode].avcEnabled;
    *steeringGain = dev.dm[driveMode].avcSteeringGain;
    *throttleGain = dev.dm[driveMode].avcThrottleGain;
    *steeringPriority = dev.dm[driveMode].avcSteeringPriority;
    END;
}

/* ---- Model dump ---- */

int initializeModelDump(void)
{
    BEGIN;
    dev.modelDumpStarted = 1;
    END;
}

int pushModelDump(void)
{
    BEGIN;
    dev.modelDumpStarted = 0;
    END;
}

/* ---- Generic fields ---- */

int writeFieldMulti(uint32_t fieldID, const void *data, uint32_t dataLen, uint32_t timeoutMs)
{
    (void)timeoutMs;
    return field_write(fieldID, data, dataLen);
}

int writeFieldMultiNoResponse(uint32_t fieldID, const void *pData, uint8_t dataLen)
{
    return field_write(fieldID, pData, dataLen);
}

#define WRITE_FIELD(name, type) \
int name(uint32_t fieldID, type inData, uint32_t timeoutMs) \
{ \
    (void)timeoutMs; \
    return field_write(fieldID, &inData, sizeof inData); \
}
#define READ_FIELD(name, type) \
int name(uint32_t fieldID, type *pValue, uint32_t timeoutMs) \
{ \
    (void)timeoutMs; \
    return pValue == NULL ? ERR_INVALID_PARAM : field_read(fieldID, pValue, sizeof *pValue); \
}

WRITE_FIELD(writeFieldByte, uint8_t)
WRITE_FIELD(writeFieldByteNoResponse, uint8_t)
WRITE_FIELD(writeFieldSByte, int8_t)
WRITE_FIELD(writeFieldWord, uint16_t)
WRITE_FIELD(writeFieldSWord, int16_t)
WRITE_FIELD(writeFieldDWord, uint32_t)
WRITE_FIELD(writeFieldSDWord, int32_t)

/* One symbol for every C# overload; the timeout (absent in one of them) is ignored. */
int readField(uint32_t fieldID, void *data, uint32_t dataLen, uint32_t timeoutMs)
{
    (void)timeoutMs;
    return field_read(fieldID, data, dataLen);
}

READ_FIELD(readFieldByte, uint8_t)
READ_FIELD(readFieldSByte, int8_t)
READ_FIELD(readFieldWord, uint16_t)
READ_FIELD(readFieldSWord, int16_t)
READ_FIELD(readFieldDWord, uint32_t)
READ_FIELD(readFieldSDWord, int32_t)

/* ---- Compliance and model type ---- */

SET_G(setComplianceMode, uint8_t, dev.complianceMode)
SET_G(setComplianceRegion, uint8_t, dev.complianceRegion)
GET_G(getComplianceRegion, uint8_t, dev.complianceRegion)
SET_G(setComplianceCommand, uint8_t, dev.complianceCommand)
GET_G(getComplianceCommand, uint8_t, dev.complianceCommand)
SET_G(setComplianceAntenna, uint8_t, dev.complianceAntenna)
GET_G(getComplianceAntenna, uint8_t, dev.complianceAntenna)
SET_G(setComplianceProtocol, uint8_t, dev.complianceProtocol)
GET_G(getComplianceProtocol, uint8_t, dev.complianceProtocol)
SET_G(complianceResetRF, uint8_t, dev.complianceResetRf)
SET_G(setModelType, uint8_t, dev.modelType)
GET_G(getModelType, uint8_t, dev.modelType)
