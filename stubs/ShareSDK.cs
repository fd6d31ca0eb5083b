/*
 * Stand-in for the ShareSDK social sharing SDK, which can't be had here. Sharing hands on the
 * image file it is given: the answer is Success when that file exists and can be read, else Fail
 * with "msg" and "stack". The answer reaches shareHandler.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ContentType { Image }

    public enum ResponseState { Success, Fail, Cancel }

    public enum PlatformType { Any }

    public class ShareContent
    {
        internal string imagePath;
        internal int shareType;
        public void SetImagePath(string path) => imagePath = path;
        public void SetShareType(int type) => shareType = type;
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);

        public ShareResultHandler shareHandler;
        int lastRequest;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int reqID = ++lastRequest;
            Hashtable result = new Hashtable();
            ResponseState state = ResponseState.Success;
            try
            {
                byte[] image = File.ReadAllBytes(content.imagePath);
                Debug.Log("ShareSDK: shared " + content.imagePath + " (" + image.Length + " bytes)");
            }
            catch (Exception e)
            {
                state = ResponseState.Fail;
                result["msg"] = e.Message;
                result["stack"] = e.StackTrace;
            }
            shareHandler?.Invoke(reqID, state, platforms != null && platforms.Length > 0 ? platforms[0] : PlatformType.Any, result);
            return reqID;
        }
    }
}
