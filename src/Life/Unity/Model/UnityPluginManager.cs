/*
 * Keeps one shared GameObject per component type. It is created on the first request and destroyed
 * once every reference has been released, and one such component runs coroutines for callers that
 * have no MonoBehaviour of their own. RefComponent and UnrefComponent work in pairs: each
 * RefComponent raises the count in the components dictionary under syncRoot, and each matching
 * UnrefComponent lowers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Life.Unity.Model
{
	public class UnityPluginManager
	{
		#region Singletone
		
		private static readonly UnityPluginManager SingletonInstance = new UnityPluginManager();

		public static UnityPluginManager Instance
		{
			get { return SingletonInstance; }
		}

		UnityPluginManager()
		{
		}

		#endregion

		#region Components logic

		private class ComponentData
		{
			public Component ReferenceComponent;
			public int ReferenceCount;
		}

		private UnityPluginManager.CoroutineWorker worker;

		private readonly Dictionary<Type, ComponentData> components = new Dictionary<Type, ComponentData>();

		private readonly object syncRoot = new object();

		internal TComponent RefComponent<TComponent>() where TComponent : Component
		{
			return RefComponent(typeof(TComponent)) as TComponent;
		}

		internal Component RefComponent(Type pluginType)
		{
			ComponentData data;
			lock (syncRoot)
			{
				// The first request for a type creates a new GameObject named after the type and
				// attaches the component; later requests reuse it.
				if (!components.TryGetValue(pluginType, out data))
				{
					var pluginObject = new GameObject {name = pluginType.Name};
					data = new ComponentData {ReferenceComponent = pluginObject.AddComponent(pluginType)};
					components.Add(pluginType, data);
				}

				data.ReferenceCount++;
			}

			return data.ReferenceComponent;
		}

		internal void UnrefComponent(Component component)
		{
			UnrefComponent(component.GetType());
		}

		internal void UnrefComponent<TComponent>() where TComponent : Component
		{
			UnrefComponent(typeof(TComponent));
		}

		internal void UnrefComponent(Type pluginType)
		{
			lock (syncRoot)
			{
				ComponentData data;
				// Releasing a type that is not registered does nothing. At zero the entry is
				// removed first, so a later RefComponent builds a fresh object.
				if (components.TryGetValue(pluginType, out data))
				{
					data.ReferenceCount--;
					if (data.ReferenceCount == 0)
					{
						components.Remove(pluginType);
						UnityEngine.Object.DestroyImmediate(data.ReferenceComponent.gameObject);
					}
				}
			}
		}

		#endregion

		#region Coroutines support

		sealed class CoroutineWorker : MonoBehaviour
		{
		}

		CoroutineWorker Worker
		{
			get
			{
				// Unity's overloaded null check also holds for a destroyed worker, so its stale
				// entry is dropped before re-referencing. Without that, RefComponent would return
				// the destroyed component.
				if (null == worker)
				{
					lock (syncRoot)
					{
						components.Remove(typeof(CoroutineWorker));
					}

					worker = RefComponent<CoroutineWorker>();
				}

				return worker;
			}
		}

		internal void RunCoroutine(IEnumerator coroutine)
		{
			Worker.StartCoroutine(coroutine);
		}

		#endregion
	}
}
