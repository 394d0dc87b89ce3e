using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZenvoVo.ComponentModel.Utility
{
    /// <summary>
    /// 리소스의 정보와 관련된 기능을 구현하는 클래스입니다.
    /// </summary>
    /// <remarks>
    /// <para>
    /// 리소스는 Resx Foramt(*.resx) 또는 Xaml Format(*.xaml)을 통해서 입력이 이루어 집니다.
    /// </para>
    /// </remarks>
    /// <example>
    /// Xaml 리소스의 키 값을 추출하는 예제
    /// <code>
    /// var keys = ResourceHelper.GetResurceKey("ZenvoVo.ComponentModel;component/Themes/Arc.xaml");
    /// var keys2 = ResourceHelper.GetResourceKey(XElement...);
    /// </code>
    /// </example>
    public static class ResourceHelper
    {
        public static List<string> GetResurceKey(string path)
        {
            // The path is opened with XElement.Load, so it has to resolve as a URI the runtime can
            // load from. A missing file throws.
            var xe = XElement.Load(path);

            return GetResourceKey(xe);
        }
        /// <summary>
        /// XML형태의 입력값을 읽어 ResouceDictionary에 들어있는 키값을 List로 반환합니다.
        /// </summary>
        /// <param name="xe"></param>
        /// <returns>List형태의 ResourceDictiocnayr의 키값의 리스트를 반환합니다.</returns>
        public static List<string> GetResourceKey(XElement xe)
        {
            var strList = new List<string>();
            IEnumerable<XElement> entries = null;

            // Only an Application root or a ResourceDictionary root is scanned. Any other root
            // gives an empty list.
            switch (xe.Name.LocalName)
            {
                case "Application":
                    // Only the direct children of Application.Resources are read. Entries nested
                    // inside merged dictionaries are not listed.
                    entries = xe.Descendants("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}Application.Resources").Elements();
                    break;
                case "ResourceDictionary":
                    entries = xe.Elements();
                    break;
            }

            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    // Only the XAML-namespace x:Key attribute counts. Elements keyed by x:Name or
                    // without a key are skipped.
                    var key = (string)entry.Attribute("{http://schemas.microsoft.com/winfx/2006/xaml}Key");
                    if (key != null)
                    {
                        if (!strList.Contains(key))
                        {
                            strList.Add(key);
                        }
                        else
                            throw new Exception("동일한 키값이 있습니다.");
                    }
                }
            }

            return strList;
        }
    }
}
