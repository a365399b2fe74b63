/*
 * Stand-in for rms_legw.dll, the native license library that Lserv.cs calls through DllImport
 * (built here as librms_legw.so beside LStatus2024.exe). It holds only the four entry points
 * that Lserv.cs uses. Each walker reads the records of the license server named by LSFORCEHOST
 * (port 5093; stubs/lserv.py here) and hands them to the callbacks in the server's order:
 *   F|name|version|count|expiry|public info|private info    a feature
 *   L|count|state|start date|expiry                         a license of the feature above it
 *   C|user|host|start time|end time                         a client session of the feature above it
 */
#include <netdb.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef void (*feature_cb)(const char *f_name, const char *f_version, int num, const char *exp_date,
                           const char *public_info, const char *private_info);
typedef void (*license_cb)(const char *f_name, const char *f_version, int num, int state,
                           const char *start_date, const char *exp_date);
typedef void (*client_cb)(const char *f_name, const char *f_version, const char *user_name,
                          const char *host_name, const char *start_time, const char *end_time);

static char server_host[256];

int RMSW_initialize(int trace_level, int timeout_interval, int broadcast_interval,
                    int control_remote_session, const char *file_name, int *lib_checker)
{
    const char *host = getenv("LSFORCEHOST");
    strncpy(server_host, host ? host : "", sizeof server_host - 1);
    *lib_checker = 0;
    return 0;
}

int RMSW_finalize(void)
{
    server_host[0] = '\0';
    return 0;
}

/* Everything the server sends before it closes, or NULL when no address of the host answers. */
static char *read_server(void)
{
    struct addrinfo hints = {0}, *addresses, *address;
    hints.ai_socktype = SOCK_STREAM;
    if (server_host[0] == '\0' || getaddrinfo(server_host, "5093", &hints, &addresses) != 0)
        return NULL;
    int fd = -1;
    for (address = addresses; address != NULL && fd < 0; address = address->ai_next) {
        fd = socket(address->ai_family, address->ai_socktype, address->ai_protocol);
        if (fd >= 0 && connect(fd, address->ai_addr, address->ai_addrlen) != 0) {
            close(fd);
            fd = -1;
        }
    }
    freeaddrinfo(addresses);
    if (fd < 0)
        return NULL;
    size_t length = 0, size = 4096;
    char *text = malloc(size);
    ssize_t n;
    while ((n = read(fd, text + length, size - length - 1)) > 0) {
        length += n;
        if (size - length == 1)
            text = realloc(text, size *= 2);
    }
    close(fd);
    text[length] = '\0';
    return text;
}

/* Feature records go to on_feature; license and client records, with the name and version of
 * their feature, to on_license and on_client where these are given. */
static int walk(feature_cb on_feature, license_cb on_license, client_cb on_client)
{
    char *text = read_server();
    if (text == NULL)
        return 1;
    const char *f_name = "", *f_version = "";
    char *rest = text, *line;
    while ((line = strsep(&rest, "\n")) != NULL) {
        line[strcspn(line, "\r")] = '\0';
        char *field[7] = {"", "", "", "", "", "", ""};
        for (int i = 0; i < 7 && line != NULL; i++)
            field[i] = strsep(&line, "|");
        if (strcmp(field[0], "F") == 0) {
            f_name = field[1];
            f_version = field[2];
            on_feature(f_name, f_version, atoi(field[3]), field[4], field[5], field[6]);
        } else if (strcmp(field[0], "L") == 0 && on_license != NULL) {
            on_license(f_name, f_version, atoi(field[1]), atoi(field[2]), field[3], field[4]);
        } else if (strcmp(field[0], "C") == 0 && on_client != NULL) {
            on_client(f_name, f_version, field[1], field[2], field[3], field[4]);
        }
    }
    free(text);
    return 0;
}

int RMSW_registered_licenses_walker(feature_cb on_feature, license_cb on_license)
{
    return walk(on_feature, on_license, NULL);
}

int RMSW_license_clients_walker(feature_cb on_feature, client_cb on_client)
{
    return walk(on_feature, NULL, on_client);
}
