/*
 * Small helpers that read and write one attribute of an XmlNode, creating the attribute on write
 * when it is absent.
 */
using System.Xml;

namespace XmlTools
{
    /// <summary>
    /// XML辅助类
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 获取节点的属性值，节点或属性不存在时返回空串
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attr">属性名</param>
        /// <returns></returns>
        public static string GetAttributeInnerTxt(XmlNode node, string attr)
        {
            // Non-element nodes such as text nodes have a null Attributes collection, so they read
            // as empty instead of throwing.
            if (node == null || node.Attributes == null)
                return "";

            XmlAttribute attribute = node.Attributes[attr];
            return attribute == null ? "" : attribute.InnerText;
        }

        /// <summary>
        /// 设置节点的属性值，属性不存在时创建
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attr">属性名</param>
        /// <param name="value">属性值</param>
        public static void SetAttributeInnerTxt(XmlNode node, string attr, string value)
        {
            // node must be non-null and carry an Attributes collection and an OwnerDocument, that
            // is, an element in a document. The new attribute is created by that document so it
            // can be appended to node.
            XmlAttribute attribute = node.Attributes[attr];
            if (attribute == null)
            {
                attribute = node.OwnerDocument.CreateAttribute(attr);
                node.Attributes.Append(attribute);
            }
            attribute.Value = value;
        }
    }
}
