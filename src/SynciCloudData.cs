using System;
using UnityEngine;
using System.Linq;
public class SynciCloudData : MonoBehaviour
{
    #region Public Methods

    public void SaveToCloud()
    {
        string Data = string.Empty;
        if (Data.Length > 0)
            Data = Data.Remove(Data.Length - 1);
        Debug.Log("CLoud Data: " + Data);

        // Stored as the user ID, a comma, then Data.
        string strDataForCloud = (PlayerPrefs.GetInt(CoreData.userID).ToString() + "," + Data);
        Debug.Log("UserDataForCloud: " + strDataForCloud);
        //adding array string to the cloud
        ISN_Singleton<iCloudManager>.Instance.setString("UserData", strDataForCloud);
    }

    public void LoadFromCloud(iCloudData data)
    {
        Debug.Log("UserData: " + data.stringValue);

        // Element 0 is the user ID. Empty fields, such as the one SaveToCloud leaves after its
        // comma when Data is empty, are skipped, and the loop reads only the fields that are there.
        int[] dataArray = data.stringValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(str => int.Parse(str)).ToArray();
        for (int i = 1; i < 4 && i < dataArray.Length; i++)
        {
            if (dataArray[i] == 1)
            {
            }
        }
    }
    #endregion
}
