/*
 * Passes sound, music and volume requests to AudioController, and does nothing, or reports no
 * music, when AudioController.DoesInstanceExist() returns null.
 */
using UnityEngine;
using Life.Unity;

namespace Life.Unity.Model
{
	public sealed class UnityAudioToolkitManager : IUnityAudioManager
	{
		#region IUnityAudioManager implementation
		public void PlaySound(string nameSound)
		{
			if(null != AudioController.DoesInstanceExist())
			{
				AudioController.Play(nameSound);
			}
		}

		public void StartMusic()
		{
			if(null != AudioController.DoesInstanceExist())
			{
				AudioController.PlayMusicPlaylist();
			}
		}

		public void StopMusic()
		{
			if(null != AudioController.DoesInstanceExist())
			{
				AudioController.StopMusic();
			}
		}

		public bool IsPlayingMusic()
		{
			// Short-circuit order matters: GetCurrentMusic is only queried once an instance is
			// found.
			return null != AudioController.DoesInstanceExist() && null != AudioController.GetCurrentMusic();
		}

		public void SetVolume(string category, float volume)
		{
			if(null != AudioController.DoesInstanceExist())
			{
				AudioCategory common = AudioController.GetCategory(category);
				
				// An unknown category name leaves every volume unchanged.
				if(common != null)
				{
					// Out-of-range input is clamped, so 1.5 becomes 1 and -0.2 becomes 0.
					common.Volume = Mathf.Clamp(volume, 0.0f, 1.0f);
				}
			}
		}
		#endregion
	}
}
