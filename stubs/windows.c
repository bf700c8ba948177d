/* Stand-in for the Windows session calls of kernel32.dll and wtsapi32.dll, so that
   logoff_ez runs on Linux: a Windows session is a Linux session (setsid), and a
   logoff ends its processes. The build compiles it as kernel32.dll.so and wtsapi32.dll.so. */
#include <dirent.h>
#include <signal.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

void *OpenProcess(unsigned int access, int inherit, int pid)
{
    return kill(pid, 0) == 0 ? (void *)(intptr_t)pid : NULL;
}

int ProcessIdToSessionId(int pid, int *session)
{
    pid_t sid = getsid(pid);
    if (sid < 0)
    {
        return 0;
    }
    *session = sid;
    return 1;
}

void *WTSOpenServer(const char *name)
{
    return (void *)1;
}

void WTSCloseServer(void *server)
{
}

void WTSLogoffSession(void *server, int session, int wait)
{
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    while ((entry = readdir(proc)) != NULL)
    {
        int pid = atoi(entry->d_name);
        if (pid > 0 && getsid(pid) == session)
        {
            kill(pid, SIGTERM);
        }
    }
    closedir(proc);
}
