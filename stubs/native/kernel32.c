/*
 * Stand-in for Windows kernel32.dll: GetVolumeInformation only (RalteRoManager.GetHddSerial).
 * Mono finds [DllImport("Kernel32.dll")] here as libkernel32.so beside the exe.
 * A drive root such as "c:\" stands for this machine's root file system "/"; the volume serial
 * number is the low 32 bits of its file system id (statfs f_fsid; ext4 takes it from the UUID),
 * the name buffers are left empty (the caller reads only the serial number).
 */
#include <stddef.h>
#include <stdint.h>
#include <sys/statfs.h>

int GetVolumeInformation(const char *root, char *volname, int volsize, uint32_t *serial,
	uint32_t *maxcomp, uint32_t *flags, char *fsname, int fssize)
{
	struct statfs fs;
	const char *path = (root == NULL || (root[0] != '\0' && root[1] == ':')) ? "/" : root;

	if (statfs(path, &fs) != 0)
		return 0;
	if (serial)
		*serial = (uint32_t)fs.f_fsid.__val[0];
	if (maxcomp)
		*maxcomp = (uint32_t)fs.f_namelen;
	if (flags)
		*flags = 0;
	if (volname && volsize > 0)
		volname[0] = '\0';
	if (fsname && fssize > 0)
		fsname[0] = '\0';
	return 1;
}
