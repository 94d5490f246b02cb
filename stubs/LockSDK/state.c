/*
 * Stand-in for the card-encoder SDK and device: load/save of the simulated encoder state.
 * File: $LOCKSDK_STATE, else "LockSDK.state" in the folder of this library. Each call takes an
 * exclusive flock on the file, so concurrent callers (the 300 ms card monitor and the issuing code)
 * see whole updates.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>
#include "state.h"

typedef struct { const char *name; int is_str; size_t off, size; } FIELD;

#define FI(n) { #n, 0, offsetof(STATE, n), sizeof(int) }
#define FS(n) { #n, 1, offsetof(STATE, n), sizeof(((STATE *)0)->n) }

static const FIELD fields[] = {
    FI(port), FI(port_open), FI(lock_type), FI(sim_interface), FI(project_code), FI(factory_index),
    FS(reader_sn), FS(fw_version), FS(client_code), FS(client_card_no),
    FI(m1_sector), FI(register_mode), FI(encrypt_mode), FI(enable_ula), FI(enable_m1),
    FS(author_key), FS(operator_psw), FI(allowed_cnt), FI(cur_cnt), FI(beep_ok), FI(beep_fail), FS(last_beep),
    FI(handsim_rooms), FI(handsim_para1), FS(handsim_psw), FI(verify_code),
    FI(card_present), FS(card_sn), FI(card_type), FI(refresh_cnt),
    FS(building_list), FS(floor_list), FS(floor_list_ext), FS(room_list), FS(area_list),
    FS(sdate), FS(edate), FS(st1), FS(et1), FS(st2), FS(et2), FS(st3), FS(et3),
    FI(card_flags), FI(replace_no), FS(user_name), FI(card_encrypt), FI(forbid_card_type),
    FS(forbid_datetime), FS(card_client_no), FS(lost_card_no), FS(summer_start), FS(summer_end),
    FI(mf1_sector), FS(card_author_key), FS(factory_name), FS(records),
};

static int state_fd = -1;

static void state_path(char *buf, size_t len)
{
    const char *env = getenv("LOCKSDK_STATE");
    if (env && *env) { snprintf(buf, len, "%s", env); return; }
    Dl_info info;
    if (dladdr((void *)state_path, &info) && info.dli_fname) {
        const char *slash = strrchr(info.dli_fname, '/');
        if (slash) { snprintf(buf, len, "%.*s/LockSDK.state", (int)(slash - info.dli_fname), info.dli_fname); return; }
    }
    snprintf(buf, len, "LockSDK.state");
}

static void state_defaults(STATE *s)
{
    memset(s, 0, sizeof(*s));
    COPY(s->reader_sn, "5A10C3E2004B7F01");
    COPY(s->fw_version, "SIM-2.00");
    COPY(s->operator_psw, "123456");
    s->enable_m1 = 0;
    s->enable_ula = 1;
    s->allowed_cnt = 29000;
    s->card_present = 1;
    COPY(s->card_sn, "3F6A2C01");
    state_blank_card(s);
}

void state_blank_card(STATE *s)
{
    char sn[20];
    int cnt = s->refresh_cnt;
    COPY(sn, s->card_sn);
    size_t from = offsetof(STATE, card_sn);
    memset((char *)s + from, 0, sizeof(STATE) - from);
    COPY(s->card_sn, sn);
    s->refresh_cnt = cnt;
    s->card_type = CT_GUEST;
}

static void state_parse(STATE *s, char *text)
{
    for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
        char *eq = strchr(line, '=');
        if (!eq) continue;
        *eq = 0;
        for (size_t i = 0; i < sizeof(fields) / sizeof(fields[0]); i++) {
            if (strcmp(fields[i].name, line) != 0) continue;
            char *p = (char *)s + fields[i].off;
            if (fields[i].is_str) snprintf(p, fields[i].size, "%s", eq + 1);
            else *(int *)p = atoi(eq + 1);
        }
    }
}

int state_begin(STATE *s)
{
    char path[4096];
    state_path(path, sizeof(path));
    int fd = open(path, O_RDWR | O_CREAT, 0644);
    if (fd < 0) return -1;
    flock(fd, LOCK_EX);
    off_t size = lseek(fd, 0, SEEK_END);
    lseek(fd, 0, SEEK_SET);
    state_defaults(s);
    if (size > 0) {
        char *text = malloc((size_t)size + 1);
        ssize_t n = read(fd, text, (size_t)size);
        text[n > 0 ? n : 0] = 0;
        state_parse(s, text);
        free(text);
    }
    state_fd = fd;
    return 0;
}

void state_end(STATE *s, int save)
{
    int fd = state_fd;
    if (fd < 0) return;
    if (save) {
        FILE *f = tmpfile();
        for (size_t i = 0; i < sizeof(fields) / sizeof(fields[0]); i++) {
            const char *p = (const char *)s + fields[i].off;
            if (fields[i].is_str) fprintf(f, "%s=%s\n", fields[i].name, p);
            else fprintf(f, "%s=%d\n", fields[i].name, *(const int *)p);
        }
        long len = ftell(f);
        rewind(f);
        char *text = malloc((size_t)len);
        size_t got = fread(text, 1, (size_t)len, f);
        fclose(f);
        if (ftruncate(fd, 0) == 0) {
            lseek(fd, 0, SEEK_SET);
            if (write(fd, text, got) < 0) { /* state stays as before */ }
        }
        free(text);
    }
    flock(fd, LOCK_UN);
    close(fd);
}
