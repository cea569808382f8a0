/*
 * Guesses a text file's encoding from its byte-order mark. The first bytes are compared with the
 * UTF-16 big-endian, UTF-16 little-endian and UTF-8 marks, and the caller's fallback is returned
 * when none matches; the one-argument overloads use Encoding.Default as that fallback. The
 * file-name overloads open a read-only stream that lets other processes keep writing, and close it
 * after the stream overload has run.
 */
using System;
using System.IO;
using System.Text;

namespace TxtEncoding
{
	public class TxtFileEncoding
	{
		public TxtFileEncoding()
		{
		}
		public static Encoding GetEncoding(String fileName)
		{
			return GetEncoding(fileName,Encoding.Default);
		}
		public static Encoding GetEncoding(FileStream stream)
		{
			return GetEncoding(stream,Encoding.Default);
		}
		public static Encoding GetEncoding(String fileName,Encoding defaultEncoding)
		{
			FileStream fs=new FileStream(fileName,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
			Encoding targetEncoding=GetEncoding(fs,defaultEncoding);
			fs.Close();
			return targetEncoding;
		}
		public static Encoding GetEncoding(FileStream stream,Encoding defaultEncoding)
		{
			Encoding targetEncoding=defaultEncoding;
			if (stream!=null&&stream.Length>=2)
			{
				//保存文件流的前4个字节
				byte byte1=0;
				byte byte2=0;
				byte byte3=0;
				byte byte4=0;
				//保存当前Seek位置
				long origPos=stream.Position;
				stream.Seek(0,SeekOrigin.Begin);
				
				int nByte=stream.ReadByte();
				byte1=Convert.ToByte(nByte);
				byte2=Convert.ToByte(stream.ReadByte());
				if(stream.Length>=3)
				{
					byte3=Convert.ToByte(stream.ReadByte());
				}
				if(stream.Length>=4)
				{
					byte4=Convert.ToByte(stream.ReadByte());
				}

				//根据文件流的前4个字节判断Encoding
				if(byte1==0xFE&&byte2==0xFF)//UnicodeBe
				{
					targetEncoding=Encoding.BigEndianUnicode;
				}
				// A third byte of 0xFF blocks the little-endian match. In a two-byte file byte3
				// stays 0, so FF FE on its own yields Encoding.Unicode.
				if(byte1==0xFF&&byte2==0xFE&&byte3!=0xFF)//Unicode
				{
					targetEncoding=Encoding.Unicode;
				}
				if(byte1==0xEF && byte2==0xBB && byte3==0xBF)//UTF8
				{
					targetEncoding=Encoding.UTF8;
				}


				// Puts the caller's position back, since the reads above moved it.
				stream.Seek(origPos,SeekOrigin.Begin); 
			}
			return targetEncoding;
		}
}
}
