using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DentedPixel{
	public class LeanDummy{
	}
	
	public class LeanPool {
		GameObject[] array;
		Queue<GameObject> oldestItems;
		private int retrieveIndex = -1;
		
		public GameObject[] init(GameObject prefab, int count, Transform parent = null, bool retrieveOldestItems = true) {
			array = new GameObject[count];
			if(retrieveOldestItems)
				oldestItems = new Queue<GameObject>();
			for (int i = 0; i < array.Length; i++) {
				GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
				go.SetActive(false);
				array[i] = go;
			}
			return array;
		}
		
		/// <summary>
		/// The given objects are not deactivated; active ones are skipped by retrieve.
		/// </summary>
		public void init(GameObject[] array, bool retrieveOldestItems = true) {
			this.array = array;
			if(retrieveOldestItems)
				oldestItems = new Queue<GameObject>();
		}
		
		/// <summary>
		/// Set the GameObject false and get it back via retrieve if nothing currently has it set to be active
		/// </summary>
		public void giveup(GameObject go) {
			go.SetActive(false);
			if(oldestItems!=null){
				oldestItems.Enqueue(go);
			}
		}
		
		/// <summary>
		/// Scans round-robin from just after the last returned slot and activates the first
		/// inactive item.
		/// </summary>
		public GameObject retrieve() {
			for (int i = 0; i < array.Length; i++) {
				retrieveIndex++;
				if (retrieveIndex >= array.Length){
					retrieveIndex = 0;
				}
				if (!array [retrieveIndex].activeSelf){
					GameObject go = array [retrieveIndex];
					go.SetActive(true);
					if(oldestItems!=null){
						oldestItems.Enqueue(go);
					}
					return go;
				}
			}
			// With every item active, the oldest queued item (if any) is handed out again while still
			// active and moved to the back of the queue.
			if (oldestItems!=null && oldestItems.Count>0){
				GameObject go = oldestItems.Dequeue();
				oldestItems.Enqueue(go);
				return go;
			}else{
				return null;
			}
		}
	}
}
