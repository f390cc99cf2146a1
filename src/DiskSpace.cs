/*
 * Returns free bytes at the persistent data path from Android StatFs, block size times available
 * blocks, multiplied as long.
 */
using UnityEngine;

public class DiskSpace
{
	public static long GetFreeDeviceSpace
	{
		get
		{
			using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath))
			{
				return ((long)stat.Call<int>("getBlockSize") * (long)stat.Call<int>("getAvailableBlocks"));
			}
		}
	}
}
