/* Stand-in for the iOS host app: the native side of IOSSDK's DllImport("__Internal"), built with gcc.
   Records each call as "name(arg,...)" and answers from settings keyed by function name; unset, no ads. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*NetCb)(void *, int);
typedef void (*StrCb)(const char *);
typedef void (*IntCb)(int);
typedef const char *S;

static NetCb net;
static StrCb emoji;
static IntCb restart;
static char calls[1 << 16];
static size_t used;
static char *keys[64], *vals[64];
static int count;

static void rec(S f, ...)
{
    va_list a;
    va_start(a, f);
    int n = vsnprintf(calls + used, sizeof calls - used, f, a);
    va_end(a);
    if (n > 0 && used + n < sizeof calls)
        used += n;
    calls[used] = 0;
}

#define R(f, ...) rec("%s(" f ")\n", __func__, ##__VA_ARGS__)

static S get(S k)
{
    for (int i = 0; i < count; i++)
        if (!strcmp(keys[i], k))
            return vals[i];
    return "";
}

#define INT(n) int n(void) { R(""); return atoi(get(__func__)); }
#define V0(n) void n(void) { R(""); }
#define V1(n) void n(S a) { R("%s", a); }
#define V2(n) void n(S a, S b) { R("%s,%s", a, b); }
#define V3(n) void n(S a, S b, S c) { R("%s,%s,%s", a, b, c); }
#define VB(n) void n(int a) { R("%d", a); }

/* The host's side. */
void host_set(S k, S v)
{
    int i = 0;
    while (i < count && strcmp(keys[i], k))
        i++;
    if (i == 64)
        return;
    if (i == count)
        keys[count++] = strdup(k);
    else
        free(vals[i]);
    vals[i] = strdup(v);
}

S host_calls(void) { return calls; }

void host_reset(void)
{
    used = 0;
    calls[0] = 0;
    for (; count > 0; count--)
    {
        free(keys[count - 1]);
        free(vals[count - 1]);
    }
}

void host_restart(int arg) { if (restart) restart(arg); }

/* The app's side, as IOSSDK declares it. */
void initNetMsgCallback(NetCb h) { R(""); net = h; }
void initEmojiCallback(StrCb h) { R(""); emoji = h; }
void initRestartHandler(IntCb h) { R(""); restart = h; }
char *getGameInfo(const void *d, int len) { R("%d", len); return strdup(get(__func__)); }
char *Elravex_GetGameData(void) { R(""); return strdup(get(__func__)); }

void Elravex_SendNetMsg(const void *d, int len)
{
    R("%d", len);
    void *b = malloc(len);
    memcpy(b, d, len);
    if (net)
        net(b, len);
    else
        free(b);
}

void Elravex_SendEmojiData(S e, S t) { R("%s,%s", e, t); if (emoji) emoji(e); }
void Elravex_SetFollowState(S u, int s) { R("%s,%d", u, s); }
int Elravex_CanShowAds(S n) { R("%s", n); return atoi(get(__func__)); }
void Elravex_InviteGame(S a, S b, S c, S d, S e) { R("%s,%s,%s,%s,%s", a, b, c, d, e); }

V1(Elravex_OpenExitWindow) V2(Elravex_ExitGame) INT(Elravex_GetNetSpeed) V1(Elravex_ShowUserInfo)
V1(Elravex_ShowTip) V0(Elravex_CloseWaiting) V1(Elravex_ChangeSelfTalkState) INT(Elravex_GetSelfTalkState)
INT(Elravex_GetOtherTalkState) INT(Elravex_HasBangs) INT(Elravex_InitNetState) INT(Elravex_GetStatusBarHeight)
VB(Elravex_MuteMultiAudioTalk) VB(Elravex_MuteSelfMultiAudioTalk) V2(Elravex_UploadSingleInfo) V2(Elravex_ShowAds)
V1(Elravex_HideAds) INT(Elravex_GetAdsConfig) V3(Elravex_ShareQqByCipher) V3(Elravex_ShareWechatByCipher)
V1(Elravex_OpenSingleRank) V1(Elravex_ShareSingleGame) V2(Elravex_GetStageInfo) V0(Elravex_GetFriendData)
V2(Elravex_OpenFriendView) V2(Elravex_GetFollowState) V1(Elravex_StartMultiAudioTalk) V1(Elravex_LeaveRoom)
V0(Elravex_StopMultiAudio) V2(Elravex_SaveHighScore) V0(Elravex_ReflashRoomState) V1(Elravex_GetSingleGameData)
V0(Elravex_Vibrate)
