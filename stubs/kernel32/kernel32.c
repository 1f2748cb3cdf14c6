/*
 * Stand-in for the two Windows kernel32 processor-count calls that the Auto button makes. Mono
 * looks the calls up in the process's own symbols, so this library, loaded with LD_PRELOAD, answers
 * them: one processor group, holding every online processor.
 */
#include <unistd.h>

unsigned short GetMaximumProcessorGroupCount(void)
{
    return 1;
}

unsigned int GetActiveProcessorCount(unsigned short groupNumber)
{
    return groupNumber == 0 ? (unsigned int)sysconf(_SC_NPROCESSORS_ONLN) : 0;
}
