/*
 * Static helpers that return Android storage paths. One asks the current activity for its external
 * files directories, one per storage volume, and prefers a removable one. The other returns
 * Unity's persistent data path.
 */
using UnityEngine;


public class CommonUtility
{

	public static string GetAndroidExternalFilesDir()
	{
		using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (var objActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				AndroidJavaObject[] externalFilesDirArray = objActivity.Call<AndroidJavaObject[]>("getExternalFilesDirs", new object[] { null });

				// If no directory is classed as emulated or removable, both stay null, and the
				// final getAbsolutePath call on emulated throws.
				AndroidJavaObject emulated = null;
				AndroidJavaObject removable = null;
				// Each directory is classed through Environment. When several fall in the same
				// class, the last one in the array is kept.
				for (int i = 0; i < externalFilesDirArray.Length; i++)
				{
					AndroidJavaObject dir = externalFilesDirArray[i];
					using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment"))
					{
						bool isRemovable = environment.CallStatic<bool>("isExternalStorageRemovable", dir);
						bool isEmulated = environment.CallStatic<bool>("isExternalStorageEmulated", dir);
						if (isEmulated)
							// Device's physical memory, cannot be removed.
							emulated = dir;
						else if (isRemovable && !isEmulated)
							// Removable SD card.
							removable = dir;

					}
				}

				//优先返回removable 目录
				if (removable != null) return removable.Call<string>("getAbsolutePath");
				else return emulated.Call<string>("getAbsolutePath");
			}



		}
	}

	public static string GetAndroidContextInternalFilesDir()
	{
		return Application.persistentDataPath;
	}

}
