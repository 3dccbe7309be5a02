/*
 * Parses XML-like text into a tree of named elements. SimpleXmlDoc.Parse calls
 * SimpleXmlElement.Parse again and again; each call returns the index just past that element's end
 * tag, so the next element is read from there. An element skips tags opening with '!' or '?'.
 * Inline key=value pairs become child elements that hold one value each, and nested tags are
 * parsed recursively as children. Only an element with no children has its body split into
 * Attributes at newlines. Lookups return the first element with an exactly matching name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SimpleXml
{
    //A short, clean script that can be used to parse our xml files.
    //Specific parse functions do not belong here; they go inside the class that uses the data.
    public class SimpleXmlElement
    {
        public const string StartTagStart = "<";
        public const string StartTagEnd = ">";
        public const string EndTagStart = "</";
        public const string EndTagEnd = ">";
        public const char CommentIndicator = '!';
        public const char HeaderIndicator = '?';
        /// <summary>
        /// The body text of a childless element is split on this, one Attributes entry per line,
        /// with any leading indentation kept.
        /// </summary>
        public const string AttributeDelimiter = "\n";
        public const char InlineAttributeStart = ' ';
        public const char InlineAttributeAssign = '=';
        public const char InlineAttributeEnd = ' ';

        //<Name>
        //  <List Type="List" Name="List">
        //    <Element>Hello</Element>
        //    <Element>Goodbye</Element>
        //  </List>
        //  <Strings>
        //    <Element Hello\nGoodbye</Element>
        //  </Strings>
        //  <Xp Type="Float">124.43</Xp>
        //</Name>
        public string Name;
        public List<SimpleXmlElement> Childern;
        public List<string> Attributes;

        public SimpleXmlElement() { }

        public int Parse(string contents, int startIndex)
        {
            Childern = new List<SimpleXmlElement>();
            Attributes = new List<String>();

            int startTagStart = contents.IndexOf(StartTagStart, startIndex);
            // Steps past the '<' of a comment or header tag and searches for the next '<', until a
            // normal tag is found.
            while(contents[startTagStart + 1] == CommentIndicator || contents[startTagStart + 1] == HeaderIndicator)
            {
                startTagStart++;
                startTagStart = contents.IndexOf(StartTagStart, startTagStart);
            }
            int startTagEnd = contents.IndexOf(StartTagEnd, startTagStart);

            // At first this is all text between '<' and '>', inline attributes included. It is cut
            // back to the bare name after the attribute scan.
            Name = contents.Substring(startTagStart + 1, startTagEnd - startTagStart - 1);
            string tag = contents.Substring(startTagStart, startTagEnd - startTagStart + 1);

            if (tag.Contains(InlineAttributeStart + string.Empty))
            {
                int x = 0;
                while (x >= 0 && x < tag.Length)
                {
                    // The name runs from a space to '='. The value runs to the next space, or to
                    // '>' if none follows. For <Xp Type="Float">: space 3, '=' 8, '>' 16, giving
                    // name Type and value "Float" with its quotes kept.
                    int inlineAttributeStart = tag.IndexOf(InlineAttributeStart.ToString(), x);
                    if (inlineAttributeStart < 0) { break; }
                    int inlineAttributeAssign = tag.IndexOf(InlineAttributeAssign, inlineAttributeStart);
                    if (inlineAttributeAssign < 0) { break; }
                    int inlineAttributeEnd = tag.IndexOf(InlineAttributeStart.ToString(), inlineAttributeAssign);
                    if (inlineAttributeEnd < 0 || inlineAttributeEnd >= tag.Length) { inlineAttributeEnd = tag.IndexOf(StartTagEnd); }
                    if (inlineAttributeEnd < 0 || inlineAttributeEnd >= tag.Length || inlineAttributeAssign < 0 || inlineAttributeAssign >= tag.Length || inlineAttributeStart < 0 || inlineAttributeStart >= tag.Length) { UnityEngine.Debug.Log("SimpleXml: Could not parse attributes from " + tag); break; }
                    SimpleXmlElement sxe = new SimpleXmlElement();
                    sxe.Childern = new List<SimpleXmlElement>();
                    sxe.Attributes = new List<String>(1);
                    sxe.Name = tag.Substring(inlineAttributeStart + 1, inlineAttributeAssign - inlineAttributeStart - 1);
                    string inlineAttributeValue = tag.Substring(inlineAttributeAssign + 1, inlineAttributeEnd - inlineAttributeAssign - 1);
                    sxe.Attributes.Add(inlineAttributeValue);
                    Childern.Add(sxe);

                    // The space that ended this value starts the next attribute. When the value
                    // ended at '>', the next search finds no space and the loop stops.
                    x = inlineAttributeEnd;
                }

                // x only moves past 0 when an attribute was read. In that case the name keeps only
                // the text before its first space, so "Xp Type=\"Float\"" becomes "Xp".
                if (x > 0)
                {
                    Name = Name.Substring(0, Name.IndexOf(InlineAttributeStart));
                }
            }

            string endTag = EndTagStart + Name + EndTagEnd;
            // Takes the first exact "</Name>" after the start tag as this element's end.
            int endTagStart = contents.IndexOf(endTag, startTagStart);
            int y = startTagEnd;
            // Each '<' before the end tag opens a child. Parse returns the index past that child's
            // end tag, so the child's own descendants are not added to this list.
            while(y >= 0 && y < endTagStart)
            {
                y++;
                y = contents.IndexOf(StartTagStart, y);
                if(y < 0 || y >= endTagStart) { break; }
                // Comment and header tags are skipped. The next y++ moves the search past this
                // '<'.
                if(contents[y + 1] == CommentIndicator || contents[y + 1] == HeaderIndicator) { continue; }
                else if(y >= 0 && y < endTagStart)
                {
                    SimpleXmlElement sxe = new SimpleXmlElement();
                    y = sxe.Parse(contents, y);
                    Childern.Add(sxe);
                }
            }

            //if there are no other childern here then we are going to read an attribute list.
            if (Childern.Count == 0)
            {
                // y starts on '>' and each pass steps over the '>' or newline. In
                // "<S>Hello\nBye</S>" the entries are "Hello", then "Bye", clipped at the end tag.
                // A newline right after '>' gives an empty first entry.
                y = startTagEnd;
                while (y >= 0 && y < endTagStart)
                {
                    y++;
                    int endIndex = contents.IndexOf(AttributeDelimiter, y);
                    // With no newline left in the text, endIndex is -1: nothing is added and the
                    // loop ends.
                    if (endIndex >= 0)
                    {
                        if (endIndex >= endTagStart) { endIndex = endTagStart; }
                        string attribute = contents.Substring(y, endIndex - y);
                        Attributes.Add(attribute);
                    }
                    y = endIndex;
                }
            }
            // The index just past the end tag, where the caller carries on scanning.
            return endTagStart + endTag.Length;
        }

        //get the element given a tag name
        public SimpleXmlElement GetElement(string name)
        {
            // Inline attributes are children too, so GetElement("Type").GetValue() reads an
            // attribute's value.
            for (int i = 0; i < Childern.Count; i++)
            {
                SimpleXmlElement sxe = Childern[i];
                if (sxe.Name == name)
                {
                    return sxe;
                }
            }
            return null;
        }

        //get the first attribute only. Otherwise return an empty string
        public string GetValue()
        {
            // Only the first entry is returned. A multi-line body needs the Attributes list
            // itself.
            if (Attributes.Count > 0)
            {
                return Attributes[0];
            }
            return string.Empty;
        }

        public string GetValue(string defaultValue)
        {
            if(Attributes.Count > 0)
            {
                return Attributes[0];
            }
            return defaultValue;
        }

        public int Count()
        {
            return Childern.Count;
        }

        public void Print()
        {
            for (int i = 0; i < Attributes.Count; i++)
            {
            }
            for (int i = 0; i < Childern.Count; i++)
            {
                Childern[i].Print();
            }
        }
    }

    public class SimpleXmlDoc
    {
        /// <summary>
        /// The top-level elements, in the order they appear. This stays null until Parse runs.
        /// </summary>
        public List<SimpleXmlElement> Childern;

        public SimpleXmlDoc() { }

        public void Parse(string contents)
        {
            Childern = new List<SimpleXmlElement>();
            int index = 0;
            int length = contents.Length;
            while (index >= 0 && index < length)
            {
                // Parsing stops once no '<' remains at or after index, so trailing text without a
                // tag is ignored.
                if (contents.IndexOf(SimpleXmlElement.StartTagStart, index) < 0) { break; }
                SimpleXmlElement sxe = new SimpleXmlElement();
                index = sxe.Parse(contents, index);
                Childern.Add(sxe);
            }
        }

        public void Read(TextReader reader)
        {
            string contents = reader.ReadToEnd();
            Parse(contents);
        }
        
        public SimpleXmlElement GetElement(string name)
        {
            // Returns null when the document has not been parsed yet.
            if (Childern == null) { return null; }
            for (int i = 0; i < Childern.Count; i++)
            {
                SimpleXmlElement sxe = Childern[i];
                if (sxe.Name.Equals(name))
                {
                    return sxe;
                }
            }
            return null;
        }

        public void Print()
        {
            for (int i = 0; i < Childern.Count; i++)
            {
                Childern[i].Print();
            }
        }
    }
}
