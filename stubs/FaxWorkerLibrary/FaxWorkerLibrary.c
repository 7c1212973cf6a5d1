/*
 * Stand-in for the native FaxWorkerLibrary.dll, which can't be had here. It exports only the two
 * entry points that FaxWorkerServiceServerUtils calls (FaxWorkerLibraryStart when the gRPC port
 * opens, FaxWorkerLibraryStop when it closes) and does nothing but note the call on stderr, so
 * that the service's own code runs. FaxWorkerLibrary.targets builds it with gcc beside the
 * executable under the file name the import asks for.
 */
#include <stdio.h>

void FaxWorkerLibraryStart(const char *appVersion, const char *deviceManufacturer, const char *deviceModel,
                           const char *osVersion, const char *deviceID)
{
    fprintf(stderr, "FaxWorkerLibrary stand-in: start %s on %s %s (%s) %s\n",
            appVersion, deviceManufacturer, deviceModel, osVersion, deviceID);
}

void FaxWorkerLibraryStop(void)
{
    fprintf(stderr, "FaxWorkerLibrary stand-in: stop\n");
}
