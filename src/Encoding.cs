/*
 * Wraps a fixed set of text encodings as value-like singletons compared by their enum value, and
 * detects a stream's encoding from its leading byte-order mark. Instances come only from the
 * static fields because the constructor is private. Equality, ordering and hashing all go through
 * m_enum, so two fields built from the same enum value behave as one. GetStreamEncoding reads up
 * to four bytes, rewinds the stream, then tests the known marks longest first and falls back to
 * ASCII.
 */
using System;
using System.IO;
using System.Text;

namespace ZwBase
{
    public class Encoding : IComparable
    {
        /// <summary>
        /// Unicode is an alias of leUTF16, so both names share the value 3. The members' order also
        /// fixes the result of CompareTo.
        /// </summary>
        public enum eEncoding {ASCII, UTF7, UTF8, leUTF16, Unicode=leUTF16, beUTF16, leUTF32, beUTF32};

        public static readonly Encoding ASCII = new Encoding(eEncoding.ASCII);
        public static readonly Encoding UTF7 = new Encoding(eEncoding.UTF7);
        public static readonly Encoding UTF8 = new Encoding(eEncoding.UTF8);
        public static readonly Encoding LittleEndianUTF16 = new Encoding(eEncoding.leUTF16);
        /// <summary>
        /// A separate instance from LittleEndianUTF16 holding the same enum value, so the two
        /// compare equal with == and Equals though they are different references.
        /// </summary>
        public static readonly Encoding Unicode = new Encoding(eEncoding.leUTF16);
        public static readonly Encoding BigEndianUTF16 = new Encoding(eEncoding.beUTF16);
        public static readonly Encoding LittleEndianUTF32 = new Encoding(eEncoding.leUTF32);
        public static readonly Encoding BigEndianUTF32 = new Encoding(eEncoding.beUTF32);

        /// <summary>
        /// ToString indexes this array by the enum's integer value, so its order must follow
        /// eEncoding's declaration order; its seven entries cover values 0 to 6.
        /// </summary>
        protected static readonly string[] s_desc = {"ASCII", "UTF-7", "UTF-8", "Unicode", "UTF-16", "LittleEndianUTF-32", "BigEndianUTF-32"};

        public static readonly byte[] leUTF32BOM = {0xFF, 0xFE, 0, 0};
        public static readonly byte[] beUTF32BOM = {0, 0, 0xFE, 0xFF};
        /// <summary>
        /// Both UTF-16 marks are taken from the framework's own encodings, while the UTF-32 and
        /// UTF-7 marks are spelled out as byte arrays.
        /// </summary>
        public static readonly byte[] leUnicodeBOM = System.Text.Encoding.Unicode.GetPreamble();
        public static readonly byte[] beUnicodeBOM = System.Text.Encoding.BigEndianUnicode.GetPreamble();
        public static readonly byte[] UTF8BOM = UTF8Encoding.UTF8.GetPreamble();
        public static readonly byte[] UTF7BOM = {0x2B, 0x2F, 0x76, 0x38};

        /// <summary>
        /// Orders by the difference of enum values, e.g. UTF8 (2) against ASCII (0) gives 2. A null
        /// target throws rather than sorting first.
        /// </summary>
        public int CompareTo(object target)
        {
            if(target == null)
                throw new System.NullReferenceException("target is null reference");
            Encoding c = target as Encoding;
            if(null == c)
                throw new System.ArgumentException("target is not ZwBase.Encoding type");
            return m_enum-c.m_enum;
        }

        private Encoding(eEncoding v) 
        {
            this.m_enum = v;
        }

        public override bool Equals(object obj)
        {
            // The type test runs first, so null or a foreign type returns false instead of
            // reaching the throws in CompareTo.
            return obj is Encoding && this.CompareTo(obj) == 0;
        }

        public override string ToString()
        {
            return s_desc[(int)m_enum];
        }

        public static bool operator==(Encoding ec1, Encoding ec2)
        {
            // Casting to object makes the null checks compare references instead of recursing into
            // this operator. A non-null left side defers to Equals, which returns false for a null
            // right side.
            if((object)ec1 == null)
            {
                if((object)ec2 == null)
                    return true;
                else
                    return false;
            }
            else
                return ec1.Equals(ec2);
        }

        public static bool operator!=(Encoding ec1, Encoding ec2)
        {
            return !(ec1 == ec2);
        }

        public override int GetHashCode()
        {
            // Hashes only the enum value, matching Equals so equal encodings get equal hash codes.
            return m_enum.GetHashCode();
        }

        public static eEncoding GetStreamEncoding(Stream stream)
        {
            //
            // Check argument
            if(stream == null)
                throw new InputStreamException("Encoding", "StreamEncoding", "null stream");
            //
            // Firstly, read file's BOM
            int byteRead = 0;
            byte[] BOM_buff = new byte[4];
            // Reads as many bytes as the stream holds, up to four, so two- and three-byte streams
            // can still match short marks. Streams of zero or one byte throw because no mark fits,
            // and a short read throws as a data error.
            switch(stream.Length)
            {
                default:
                    byteRead = stream.Read(BOM_buff, 0, 4);
                    if(byteRead<4)
                        throw new InputStreamException("Encoding", "StreamEncoding", "data error");
                    break;
                case 0:
                case 1:
                    throw new InputStreamException("Encoding", "StreamEncoding", "no bom");
                case 2:
                    byteRead = stream.Read(BOM_buff, 0, 2);
                    if(byteRead<2)
                        throw new InputStreamException("Encoding", "StreamEncoding", "data error");
                    break;
                case 3:
                    byteRead = stream.Read(BOM_buff, 0, 3);
                    if(byteRead<3)
                        throw new InputStreamException("Encoding", "StreamEncoding", "data error");
                    break;
            }
            // Rewinds so the caller reads from the first byte, mark included.
            stream.Seek(0, SeekOrigin.Begin);
            //
            // Secondly, distinguish the file's encoding
            //
            // Utf32le is contained in Utf16le, so we check it firstly
            int i = 0;
            // Each check first makes sure enough bytes were read, then counts matching leading
            // bytes in i, and i reaching the mark's length means a full match. Example: bytes FF
            // FE 00 00 return leUTF32 here, before the UTF-16 test, which would also match their
            // first two bytes.
            if(byteRead >= leUTF32BOM.Length)
            {
                for(i=0; i<leUTF32BOM.Length; ++i)
                    if(BOM_buff[i] != leUTF32BOM[i])
                        break;
                if(i==leUTF32BOM.Length)
                    return eEncoding.leUTF32;
            }
            // Utf32be
            if(byteRead >= beUTF32BOM.Length)
            {
                for(i=0; i<beUTF32BOM.Length; ++i)
                    if(BOM_buff[i] != beUTF32BOM[i])
                        break;
                if(i == beUTF32BOM.Length)
                    return eEncoding.beUTF32;
            }
            // Unicode-LE
            if(byteRead >= leUnicodeBOM.Length)
            {
                for(i=0; i<leUnicodeBOM.Length; ++i)
                    if(BOM_buff[i] != leUnicodeBOM[i])
                        break;
                if(i == leUnicodeBOM.Length)
                    return eEncoding.leUTF16;
            }
            // Unicode-BE
            if(byteRead >= beUnicodeBOM.Length)
            {
                for(i=0; i<beUnicodeBOM.Length; ++i)
                    if(BOM_buff[i] != beUnicodeBOM[i])
                        break;
                if(i == beUnicodeBOM.Length)
                    return eEncoding.beUTF16;
            }
            // UTF-8
            if(byteRead >= UTF8BOM.Length)
            {
                for(i=0; i<UTF8BOM.Length; ++i)
                    if(BOM_buff[i] != UTF8BOM[i])
                        break;
                if(i == UTF8BOM.Length)
                    return eEncoding.UTF8;
            }
            // UTF-7
            if(byteRead >= UTF7BOM.Length)
            {
                for(i=0; i<UTF7BOM.Length; ++i)
                    if(BOM_buff[i] != UTF7BOM[i])
                        break;
                if(i == UTF7BOM.Length)
                    return eEncoding.UTF7;
            }

            // Reached when no mark matches, so any stream without a mark is reported as ASCII
            // whatever its content.
            return eEncoding.ASCII;
        }

        /// <summary>
        /// Assigned only in the constructor here; it is the sole state behind equality, ordering,
        /// hashing and ToString.
        /// </summary>
        protected eEncoding m_enum;
    }
}
