/*
 * Reads and writes string settings kept in an XML file under the application base directory: a
 * root element JYParam holds one child element per named section, and each child of a section is a
 * name with its inner text as the value. CXMLConfig binds one file and one section name and hands
 * the work to the static CXMLParam. A missing or unreadable file reads as an empty table. Saving
 * reads the section, lays the new pairs over it and rewrites the whole section, creating the file
 * and its directory when they are absent. The wrapper methods catch every exception, so callers
 * get null, an empty table or no change instead of an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GalveBex
{
    //XML数据管理:
    //1、[调用时]如果XML文件不存在，则创建XML文件，不更改传入的二值表
    //2、[返回时]读取XML文件数据，然后写入二值表，返回给调用进程
    //3、[设置时]已知二值表数据，写入到XML文件，并更改相应的节点数据
    //配置文件数据二值表
    public class CXMLConfig
    {
        private string fname = "Config\\JY_Default.xml";
        private string nodename = "Default";
        /// <summary>
        /// XML配置模块封装
        /// </summary>
        /// <param name="fname">配置文件名称</param>
        /// <param name="nodename">配置节点名称</param>
        public CXMLConfig(string fname, string nodename)
        {
            this.fname = fname;
            this.nodename = nodename;
        }

        //获取参数
        public string getParam(string paramname)
        {
            try
            {
                // The file is read again on every call, and a missing key, a missing file or a
                // failure all give the same null.
                Dictionary<string, string> dic = getParams(this.nodename);
                if (dic.ContainsKey(paramname))
                {
                    return dic[paramname];
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        // 获取系统参数
        public Dictionary<string, string> getParams(string _nodename = null)
        {
            Dictionary<string, string> sysconfig = new Dictionary<string, string>();
            try
            {
                // With null, the section given to the constructor is read; any other name reads
                // another section of the same file, while both setParam overloads only ever write
                // the bound section.
                if (_nodename == null)
                {
                    _nodename = nodename;
                }
                sysconfig = CXMLParam.getParam(fname, _nodename);
            }
            catch (Exception)
            {
            }

            return sysconfig;
        }

        // 设置系统参数
        public void setParam(string param, string paramvalue)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // The single pair goes through the merge, so other keys are kept: a section
                // holding A=1 and B=2 becomes A=1 and B=3 after setParam("B","3").
                dic.Add(param, paramvalue);
                setParam(dic);
            }
            catch (Exception)
            {
            }
        }

        // 设置系统参数
        public void setParam(Dictionary<string, string> sysconfig)
        {
            try
            {
                // Keys already in the section but absent from sysconfig stay in the file; this
                // call merges and does not replace.
                CXMLParam.SaveParam(fname, this.nodename, sysconfig);
            }
            catch (Exception)
            {
            }
        }

    }

    //XML参数管理
    public static class CXMLParam
    {
        //获取系统参数
        //如果文件不存在，则返回空表
        //如果文件存在，则读取XML文件到系统参数表
        public static Dictionary<string, string> getParam(string filename, string xmlnodename)
        {
            Dictionary<string, string> sysconfig = new Dictionary<string, string>();
            try
            {
                // The file name is appended straight to the base directory, so it must be a
                // relative path such as the default Config\\JY_Default.xml.
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + filename;
                //文件是否存在
                if (!File.Exists(xmlPath))
                {
                    //文件不存在，返回空表
                    return sysconfig;
                }

                //加载文件
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                xmldoc.XmlResolver = null;
                xmldoc.Load(xmlPath);
                //遍历JYParam节点
                XmlNode root = xmldoc.DocumentElement;
                // The root must be named JYParam, ignoring surrounding whitespace; any other root
                // gives an empty table.
                if (root.Name.Trim().Equals("JYParam"))//找到根节点
                {
                    //遍历所有子节点
                    foreach (XmlNode xmlnode in root.ChildNodes)//找到包含xmlnodename节点
                    {
                        // Every section with this name is read, so if the name appears twice, the
                        // later section's values overwrite the earlier ones for the same key.
                        if (xmlnode.Name == xmlnodename)//找到第n个节点
                        {
                            //遍历节点中的参数
                            foreach (XmlNode node in xmlnode.ChildNodes)
                            {
                                //子节点名称作为key，子节点内容作为value
                                sysconfig[node.Name] = node.InnerText;
                            }

                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return sysconfig;
        }
        //Union表
        public static void DicUnion(ref Dictionary<string, string> dicsrc, Dictionary<string, string> dicnew)
        {
            foreach (string key in dicnew.Keys)
            {
                // A value from dicnew wins on a shared key, and keys found only in dicsrc are
                // kept.
                dicsrc[key] = dicnew[key];
            }
        }
        //保存参数
        public static void SaveParam(string filename, string xmlnodename, Dictionary<string, string> dicparam)
        {
            // A file that will not parse reads here as an empty table. setParam then fails to load
            // it and deletes it, so this call saves nothing, and the next save creates a fresh
            // file.
            Dictionary<string, string> param = getParam(filename, xmlnodename);
            DicUnion(ref param, dicparam);
            setParam(filename, xmlnodename, param);
        }

        //配置文件参数管理:
        //1、[调用时]如果XML文件不存在，则创建XML文件，不更改传入的二值表
        //2、[返回时]读取XML文件数据，然后写入二值表，返回给调用进程
        //3、[设置时]已知二值表数据，写入到XML文件，并更改相应的节点数据
        //设置系统参数
        //xx-Sys节点合法情况下，保存系统参数表
        //文件无法解析时删除文件
        //配置文件数据二值表
        public static void setParam(string filename, string xmlnodename, Dictionary<string, string> dicparam)
        {
            string xmlPath = AppDomain.CurrentDomain.BaseDirectory + filename;
            // This flag separates a load or parse failure, which it leaves false, from a failure
            // later in the edit, which happens after it is set.
            bool loaded = false;

            try
            {
                //配置文档
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                //文件是否存在
                if (!File.Exists(xmlPath))
                {
                    //创建父目录
                    string dir = Path.GetDirectoryName(xmlPath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    //创建文档
                    XmlDeclaration xmldecl;
                    // The declaration names GBK, and XmlDocument.Save writes using the encoding
                    // the declaration gives.
                    xmldecl = xmldoc.CreateXmlDeclaration("1.0", "GBK", null);
                    xmldoc.AppendChild(xmldecl);//添加文档声明

                    //创建一个根节点
                    //JYParam为根节点
                    //Sys为系统配置节点
                    XmlElement root = xmldoc.CreateElement("", "JYParam", "");
                    XmlElement firstnode = xmldoc.CreateElement("", xmlnodename, "");
                    foreach (string key in dicparam.Keys)
                    {
                        //创建Sys节点下的子节点
                        XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, key, null);
                        node.InnerText = dicparam[key];
                        firstnode.AppendChild(node);
                    }
                    root.AppendChild(firstnode);
                    xmldoc.AppendChild(root);
                    xmldoc.Save(xmlPath);
                    // A new file holds only the pairs passed in; returning here skips the
                    // load-and-edit path below.
                    return;
                }

                //加载文件
                xmldoc.Load(xmlPath);
                loaded = true;
                //遍历JYParam节点
                XmlNode jynode = xmldoc.DocumentElement;
                bool haveAdd = false;
                // If the root has another name, no section matches, and the code below appends a
                // new section to that root anyway.
                if (jynode.Name.Trim().Equals("JYParam"))//找到根节点
                {
                    //遍历所有子节点
                    foreach (XmlNode xmlnode in jynode.ChildNodes)
                    {
                        // Each matching section is cleared with RemoveAll, which drops its
                        // children and attributes, and is then refilled with the merged pairs.
                        if (xmlnode.Name == xmlnodename)//找到包含xmlnodename节点
                        {
                            //置加入标志
                            haveAdd = true;
                            //清空该节点
                            xmlnode.RemoveAll();

                            //遍历参数
                            foreach (string key in dicparam.Keys)
                            {
                                //加入新节点
                                XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, key, null);
                                node.InnerText = dicparam[key];
                                xmlnode.AppendChild(node);
                            }
                        }
                    }
                }

                //如果没有加入
                if (!haveAdd)
                {
                    //创建一个元素
                    XmlElement firstnode = xmldoc.CreateElement("", xmlnodename, "");
                    foreach (string key in dicparam.Keys)
                    {
                        //创建Sys节点下的子节点
                        XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, key, null);
                        node.InnerText = dicparam[key];
                        firstnode.AppendChild(node);
                    }
                    // A new section is added only when no section with this name existed, and it
                    // goes after any existing sections.
                    jynode.AppendChild(firstnode);
                    xmldoc.AppendChild(jynode);
                }

                //保存文件
                xmldoc.Save(xmlPath);


            }
            catch (Exception ex)
            {
                // Only a file that does not parse is deleted; the next read then finds no file and
                // returns an empty table. A failure while building or saving leaves the file as it was.
                if (!loaded && ex is XmlException)
                {
                    File.Delete(xmlPath);
                }
            }

        }
    }
}
