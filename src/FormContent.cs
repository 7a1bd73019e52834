/*
 * One key/value field of a multipart web request: the value goes as UTF-8 bytes under the key as
 * the section name, typed as form-urlencoded and with no file name.
 */
using UnityEngine;
using APIJSON;
using SimpleJSON;
using UnityEngine.Networking;

public class FormContent : IMultipartFormSection
{
    private string key, value;

    public FormContent(string key, string value)
    {
        this.key = key;
        this.value = value;
    }

    public string contentType
    {
        get
        {
            return "application/x-www-form-urlencoded";
       
        }
    }

    public string fileName
    {
        get
        {
            return string.Empty;
        }
    }

    public byte[] sectionData
    {
        get
        {
            return System.Text.Encoding.UTF8.GetBytes(value);
        }
    }

    public string sectionName
    {
        get
        {
            return key;
        }
    }
}
