/*
 * Stand-in for the card-encoder SDK and device: the simulated encoder's state (one card slot),
 * kept in a key=value text file so that a card written by one call is read back by the next,
 * also across processes.
 */
#ifndef LOCKSDK_STATE_H
#define LOCKSDK_STATE_H

#include <stdio.h>
#include "locksdk.h"

typedef struct {
    /* encoder */
    int port, port_open, lock_type, sim_interface, project_code, factory_index;
    char reader_sn[20], fw_version[32];
    char client_code[16], client_card_no[20];
    int m1_sector, register_mode, encrypt_mode, enable_ula, enable_m1;
    char author_key[20], operator_psw[16];
    int allowed_cnt, cur_cnt;
    int beep_ok, beep_fail;
    char last_beep[8];
    int handsim_rooms, handsim_para1;
    char handsim_psw[16];
    int verify_code;
    /* the card in the slot */
    int card_present;
    char card_sn[20];
    int card_type, refresh_cnt;
    char building_list[256], floor_list[256], floor_list_ext[256], room_list[4096], area_list[256];
    char sdate[24], edate[24], st1[12], et1[12], st2[12], et2[12], st3[12], et3[12];
    int card_flags, replace_no;
    char user_name[32];
    int card_encrypt;
    int forbid_card_type;
    char forbid_datetime[24], card_client_no[20], lost_card_no[20], summer_start[32], summer_end[32];
    int mf1_sector;
    char card_author_key[20], factory_name[32], records[1024];
} STATE;

/* Load the state under an exclusive lock; returns 0 on success. */
int state_begin(STATE *s);
/* Write the state back (if save) and release the lock. */
void state_end(STATE *s, int save);
/* Clear the card contents, keeping its serial: a blank card. */
void state_blank_card(STATE *s);

static inline const char *nz(const char *p) { return p ? p : ""; }
#define COPY(dst, src) snprintf((dst), sizeof(dst), "%s", nz(src))

#endif
