using System;
using System.Text;

namespace VMTerminal
{
	/// <summary>
	/// VMCommandクラス
	/// テキスト変換に使う関数群
	/// </summary>
	class VMCommand{
		/// <summary>
		/// ANSIからchar配列に変換
		/// </summary>
		/// <param name="b"></param>
		/// <returns>char[]</returns>
		internal static char[] GetArrayChars(byte[] b){
			// Decodes with the system ANSI code page, so the result depends on the machine's
			// locale settings.
			return Encoding.Default.GetChars(b);
		}

		/// <summary>
		/// String型をchar配列に変換
		/// </summary>
		/// <param name="b"></param>
		/// <returns>char[]</returns>
		internal static char[] GetArrayChars(string b){
			return b.ToCharArray();
		}
		/// <summary>
		/// char配列をANSIに変換
		/// </summary>
		/// <param name="c"></param>
		/// <returns>byte[]</returns>
		internal static byte[] GetArrayBytes(char[] c){
			// Characters that the ANSI code page cannot represent are encoded by the encoding's
			// fallback, not preserved.
			return Encoding.Default.GetBytes(c);
		}

		/// <summary>
		/// String型をANSIに変換
		/// </summary>
		/// <param name="c"></param>
		/// <returns>byte[]</returns>
		internal static byte[] GetArrayBytes(string c){
			return Encoding.Default.GetBytes(c);
		}

		/// <summary>
		/// ANSIからString型に変換
		/// </summary>
		/// <param name="b"></param>
		/// <returns>string</returns>
		internal static string GetString(byte[] b){
			return Encoding.Default.GetString(b);
		}
		/// <summary>
		/// char配列をString型に変換
		/// </summary>
		/// <param name="c"></param>
		/// <returns>string</returns>
		internal static string GetString(char[] c){
			return new string(c);
		}
		/// <summary>
		/// float値を返す
		/// </summary>
		/// <param name="width"></param>
		/// <param name="col"></param>
		/// <returns>float</returns>
		internal static float GetPos(double width,int col){
			// Round-trips through a string. For example, width 7.5 and col 4 give 30.0.
			return float.Parse((width * col).ToString());
		}
		/// <summary>
		/// ANSIからString型に変換
		/// </summary>
		/// <param name="c"></param>
		/// <returns>string</returns>
		internal static string GetUniString(char[] c){
			// Each char is expected to carry one raw byte, so a multi-byte pair held in two chars
			// decodes to a single character.
			byte[] b = new byte[c.Length];
			for(int i=0;i<b.Length;i++){
				// The cast keeps only the low 8 bits of each char.
				b[i] = (byte)c[i];
			}
			return Encoding.Default.GetString(b);
		}

		/// <summary>
		/// int[]型の配列の値で０以上の値が
		/// 存在するかをチェックする
		/// </summary>
		/// <param name="style"></param>
		/// <returns>bool</returns>
		internal static bool isCheck(int[] style)
		{
			bool b=false;
			// Only strictly positive values count, so an all-zero or empty array returns false.
			for(int i=0;i<style.Length;i++){
				if(style[i] > 0){
					b = true;
					break;
				}
			}
			return b;
		}

        /// <summary>
		/// ANSIからString型に変換
		/// </summary>
		/// <param name="c"></param>
		/// <returns>string</returns>
		internal static string GetUniString2(char[] c){
			byte[] b = new byte[c.Length];
			for(int i=0;i<b.Length;i++){
				b[i] = (byte)c[i];
			}
			// NULs become spaces so that blank cells keep their column width, and CRLF is appended
			// to end the line.
			return Encoding.Default.GetString(b).Replace('\0',' ')+'\r'+'\n';
		}

		/// <summary>
		/// パラメータを配列にして返す
		/// </summary>
		/// <param name="Args"></param>
		/// <param name="cnt"></param>
		/// <returns>int[]</returns>
		internal static int[] GetParam(char[] Args,out int cnt){
			string cmd = new string(Args);
			// Trims before splitting, so " 1;2 " yields {1,2}. An empty input still yields one
			// element.
			cmd = cmd.Trim();
			string[] param = cmd.Split(';');
			int[] tmp = new int[param.Length];
			int i;
			cnt = param.Length;
			for(i =0;i<cnt;i++){
				//パラメータ変換
				try{
					// A missing or non-numeric parameter becomes 0. For example, ";5" gives {0,5}
					// with cnt 2.
					tmp[i] = int.Parse(param[i]);
				}catch(Exception){
					tmp[i] = 0;
				}
			}
			return tmp;
		}

		/// <summary>
		/// パラメータを数値に変換
		/// </summary>
		/// <param name="Args"></param>
		/// <returns>int</returns>
		internal static int GetParam(char[] Args){
			try{
				// If the argument is empty or does not parse, this returns 1, the default count
				// for cursor-style commands.
				return int.Parse(new string(Args));
			}catch(Exception){
				return 1;
			}
		}
		/// <summary>
		/// 数値に変換
		/// </summary>
		/// <param name="Args"></param>
		/// <returns>int</returns>
		internal static int GetIntParam(char[] Args)
		{
			try{
				// Unlike GetParam, failure returns 0 here.
				return int.Parse(new string(Args));
			}catch(Exception){
				return 0;
			}
		}
		/// <summary>
		/// 大きい方の値を返す
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns>int</returns>
		internal static int Max(int x,int y){
			if(x > y){
				return x;
			}else{
				return y;
			}

		}
		/// <summary>
		/// 小さい方の値を返す
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns>int</returns>
		internal static int Min(int x,int y){
			if(x > y){
				return y;
			}else{
				return x;
			}

		}
	}
}
