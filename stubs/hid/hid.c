/*
 * Stand-in for the Windows HID, SetupAPI and file calls that FenviVio's Api class declares
 * (hid.dll, setupapi.dll, kernel32.dll). It is not a HID driver: it presents one device, vendor
 * 0x2979 product 0x0001, whose handle is a TCP connection to the amplifier stand-in on 127.0.0.1
 * at the port in AMP_STANDIN_PORT (default 5023). Output reports (byte 0 report id, byte 1
 * length, then text) are sent as that text; bytes received come back as input reports in the
 * same layout. ReadFile completes at once, with an empty report when nothing has arrived,
 * because Mono delivers no overlapped completion. Loaded as libhid.so / libsetupapi.so and
 * preloaded so that the kernel32 calls resolve here.
 */
#include <errno.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <arpa/inet.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define TRUE 1
#define FALSE 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define INPUT_REPORT_LENGTH 64
#define OUTPUT_REPORT_LENGTH 64
#define INPUT_REPORT_ID 35
#define HIDP_STATUS_SUCCESS 0x00110000

static const char device_path[] = "/stand-in/hid/vid_2979&pid_0001";

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { int32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct {
    uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength;
    uint16_t Reserved[17];
    uint16_t Counts[10];
} HIDP_CAPS;

void HidD_GetHidGuid(GUID *guid)
{
    static const GUID hid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *guid = hid;
}

void *SetupDiGetClassDevs(GUID *guid, const char *enumerator, void *parent, uint32_t flags)
{
    return malloc(1);
}

int SetupDiEnumDeviceInterfaces(void *set, void *info, GUID *guid, uint32_t index, void *data)
{
    if (index == 0)
        return TRUE;
    errno = ERROR_NO_MORE_ITEMS;
    return FALSE;
}

/* The detail is a 4-byte size followed by the path, in UTF-8 as Mono reads it off Windows. */
int SetupDiGetDeviceInterfaceDetail(void *set, void *data, uint8_t *detail, uint32_t size, uint32_t *required, void *info)
{
    uint32_t needed = 4 + sizeof device_path;
    if (required)
        *required = needed;
    if (detail == NULL || size < needed) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return FALSE;
    }
    memcpy(detail + 4, device_path, sizeof device_path);
    return TRUE;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    free(set);
    return TRUE;
}

/* The handle is the socket itself. Mono closes neither it nor calls CloseHandle when the program
 * disposes the handle, so opening the one device again closes the connection it had before. */
static int device_fd = -1;

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *template_file)
{
    const char *port = getenv("AMP_STANDIN_PORT");
    struct sockaddr_in addr;
    int one = 1;
    int fd;

    if (strcmp(name, device_path) != 0) {
        errno = ENOENT;
        return -1;
    }
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons(port ? atoi(port) : 5023);
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0)
        return -1;
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0) {
        int e = errno;
        close(fd);
        errno = e;
        return -1;
    }
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    if (device_fd >= 0)
        close(device_fd);
    device_fd = fd;
    return fd;
}

intptr_t CreateFileA(const char *name, uint32_t a, uint32_t s, void *sec, uint32_t d, uint32_t f, void *t)
{
    return CreateFile(name, a, s, sec, d, f, t);
}

int HidD_GetAttributes(intptr_t handle, HIDD_ATTRIBUTES *attributes)
{
    attributes->VendorID = 0x2979;
    attributes->ProductID = 0x0001;
    attributes->VersionNumber = 0x0100;
    return TRUE;
}

int HidD_GetPreparsedData(intptr_t handle, void **data)
{
    *data = malloc(1);
    return TRUE;
}

int HidD_FreePreparsedData(void **data)
{
    free(*data);
    *data = NULL;
    return TRUE;
}

int HidP_GetCaps(void *data, HIDP_CAPS *caps)
{
    memset(caps, 0, sizeof *caps);
    caps->Usage = 1;
    caps->UsagePage = 0xff00;
    caps->InputReportByteLength = INPUT_REPORT_LENGTH;
    caps->OutputReportByteLength = OUTPUT_REPORT_LENGTH;
    return HIDP_STATUS_SUCCESS;
}

int HidD_SetNumInputBuffers(intptr_t handle, int count)
{
    return TRUE;
}

int ReadFile(intptr_t handle, uint8_t *buffer, uint32_t length, uint32_t *read, void *overlapped)
{
    ssize_t n = recv((int)handle, buffer + 2, length - 2, MSG_DONTWAIT);
    /* Nothing yet, or a signal (Mono's collector sends them), gives an empty report. */
    if (n == 0 || (n < 0 && errno != EAGAIN && errno != EWOULDBLOCK && errno != EINTR)) {
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return FALSE;
    }
    buffer[0] = INPUT_REPORT_ID;
    buffer[1] = n < 0 ? 0 : (uint8_t)n;
    if (read)
        *read = length;
    return TRUE;
}

int WriteFile(intptr_t handle, const uint8_t *buffer, uint32_t length, uint32_t *written, void *overlapped)
{
    uint32_t count = buffer[1], sent = 0;
    if (count > length - 2)
        count = length - 2;
    while (sent < count) {
        ssize_t n = send((int)handle, buffer + 2 + sent, count - sent, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0) {
            errno = ERROR_DEVICE_NOT_CONNECTED;
            return FALSE;
        }
        sent += n;
    }
    *written = length;
    return TRUE;
}
