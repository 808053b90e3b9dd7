/*
 * Generic base for singleton managers that keep a list of data models of one type, filled from
 * catalog items or from a JSON array. Both sources build a fresh DataType with its parameterless
 * constructor, hand it the raw entry and append it to the shared list.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

public class DataManagerSingleton<SingletonType, DataType> : MonoBehaviourSingleton<SingletonType>
		where SingletonType : MonoBehaviour
		where DataType : BaseDataModel, new()
{
    protected List<DataType> itemList;

		public DataManagerSingleton ()
		{
      itemList = new List<DataType>();
		}

    public virtual void Awake()
    {
    }

		public virtual void OnApplicationQuit()
		{
		}

    public virtual void OnApplicationPause(bool paused)
    {
    }

    public virtual void AddCatalogItem(CatalogItem item)
    {
      DataType new_item = new DataType();
      new_item.SetCatalogItem(item);

      itemList.Add(new_item);
    }

    public virtual void SetData(string json)
    {
        // Entries are only appended, so loading the same JSON twice leaves duplicates.
        JsonArray entries = JsonWrapper.DeserializeObject<JsonArray>(json);
        if (entries != null)
        {
            // Each element is cast to JsonObject, so a non-object entry throws.
            foreach (JsonObject entry in entries)
            {
                DataType new_item = new DataType();
                new_item.SetData(entry);
                itemList.Add(new_item);
            }
        }
        else
        {
            Debug.LogErrorFormat("[{0}] error decoding data {1}", GetType().Name, json);
        }
    }
}
