using System;
using System.Collections;
using System.IO;
using System.Text;

namespace CMControl.Library
{
	/// <summary>
	/// CMCommand에 대한 요약 설명입니다.
	/// </summary>
	public class CMCommand
	{
		public CMCommand()
		{
		}

		/// <summary>
		/// GetPos() 메서드는 width값의 비례한 col값을 가지는 float형 값을 넘겨준다.
		/// </summary>
		/// <param name="width">underlined 길이값</param>
		/// <param name="col">char형 값</param>
		/// <returns>커서의 시작 x좌표</returns>
		public static float GetPos(double width, int col) {
			// Round-trips the product through its default string form, so precision is whatever
			// that text keeps; a culture whose decimal separator differs from the one parsed can
			// throw.
			return (float.Parse((width * col).ToString()));
		}

		/// <summary>
		/// GetCursorPos() 메서드는 nDataType가 "1"일 경우에 실행된다.
		/// 조건에 맞게 커서의 위치수를 리턴한다.
		/// </summary>
		/// <param name="HasArgs">파라메타가 포함된여부에 대한 배열값(TRUE, FALSE)</param>
		/// <param name="Args">커서의 위치값을 담고 있다. 최대 10개값을 표현할수 있다.</param>
		/// <param name="CurArgs">커서의 위치값을 담고 있는 커서(최대값10)</param>
		/// <returns>커서 위치값(String에서 int형으로 변환)</returns>
		public static int GetCursorPos(bool[] HasArgs, int[] Args, int CurArgs) {
			string tmpArgs = "";
			// Reads at most ten slots; HasArgs and Args must each hold ten entries or indexing
			// throws.
			for (int i = 0; i < 10; i++)	{
				if (HasArgs[i])	{
					tmpArgs += (char)Args[i];
				} else {
					// An absent or empty argument defaults to 1, e.g. no digits given means
					// position 1.
					if (tmpArgs.Equals("")) tmpArgs = "1";
					return int.Parse(tmpArgs);
				}
			}
			// Only reached when all ten slots are set; then 0 is returned, not the parsed digits.
			return 0;
		}

		/// <summary>
		/// GetCursorPos() 메서드 오버로딩, 접속판일 경우에만 처리된다.
		/// 조건에 맞게 커서의 위치수를 리턴한다.
		/// </summary>
		/// <param name="HasArgs">파라메타가 포함된여부에 대한 배열값(TRUE, FALSE)</param>
		/// <param name="Args">커서의 위치값을 담고 있다. 최대 10개값을 표현할수 있다.</param>
		/// <param name="CurArgs">커서의 위치값을 담고 있는 커서(최대값10)</param>
		/// <param name="Pos">파라메타가 어디에 포함되어 있는지의 위치값</param>
		public static int GetCursorPos(bool[] HasArgs, int[] Args, int CurArgs, int Pos) {
			string tmpArgs = "";
			int nDeduction = 0;

			for (int i = 0; i < 10; i++) {
				if (HasArgs[i]) {
					// A zero argument acts as a separator: each one moves the count on, so Pos
					// picks which zero-delimited group of digit characters is collected.
					if (Args[i] == 0) {
						nDeduction++;
					} else {
						if (Pos == nDeduction) {
							tmpArgs += (char)Args[i];
						} 
					}
				}
			}
			if (tmpArgs.Equals("")) tmpArgs = "1";
			return int.Parse(tmpArgs);
		}
		
		/// <summary>
		/// GetString() 메서드는 char형 데이터를 string 형으로 변환하여 리턴한다.
		/// </summary>
		/// <param name="data">char형 변수를 가지고 다닌다.</param>
		/// <returns>string으로 변환된 값을 넘겨준다.</returns>
		public static string GetString(char[] data)	{
			byte[] ch = new byte[data.Length];
			// Each char is truncated to its low byte before decoding, so characters above 255 lose
			// data.
			for (int i = 0; i < ch.Length; i++)	ch[i] = (byte)data[i];
			return Encoding.Default.GetString(ch);
		}

		/// <summary>
		/// 주어진 파일의 각 줄을 읽어 리턴
		/// </summary>
		public static ArrayList ReadFile(string filename) {
			ArrayList lines = new ArrayList();
            // OpenOrCreate means a missing file is created empty and an empty list comes back.
            FileStream fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Read);
            StreamReader re = new StreamReader(fs, Encoding.GetEncoding("euc-kr"));
            re.BaseStream.Seek(0, SeekOrigin.Begin);
            while (re.Peek() > -1) {
				lines.Add(re.ReadLine());
            }
            re.Close();
            fs.Close();
			return lines;
		}


		/// <summary>
		/// 파일 끝에 text 추가하기
		/// </summary>
		/// <param name="filename">파일명</param>
		/// <param name="msg_tail">추가될 text</param>
		public static void WriteFile(string filename, string msg_tail) {
			ArrayList lines = CMCommand.ReadFile(filename);
			// Rewrites the whole file with the old lines plus msg_tail, in the EUC-KR used for
			// reading.
			StreamWriter wr = new StreamWriter(filename, false, Encoding.GetEncoding("euc-kr"));
			for (int i = 0; i < lines.Count; i++) {
				wr.WriteLine((string)lines[i]);
			}
			wr.WriteLine(msg_tail);
			wr.Flush();
			wr.Close();
		}

		/// <summary>
		/// 주어진 변수의 큰값을 리턴
		/// </summary>
		/// <param name="x">첫번째 변수</param>
		/// <param name="y">두번째 변수</param>
		/// <returns>큰 변수값</returns>
		public static int GetMax(int x, int y) {
			int tmp = y;
			if(x > y)
				tmp = x;

			return tmp;
			
		}

		/// <summary>
		/// 주어진 변수의 작은값을 리턴
		/// </summary>
		/// <param name="x">첫번째 변수</param>
		/// <param name="y">두번째 변수</param>
		/// <returns>작은 변수값</returns>
		public static int GetMin(int x, int y) {
			int tmp = y;
			if (x < y)
				tmp = x;

			return tmp;

		}

		///<summary>
		///int형으로 넘어온 값을 +1 씩 증가시킨다
		///</summary>
		public static int Increment(int v, int l) {
			v++;
			// Wraps to 0 once v reaches l, e.g. v=4, l=5 gives 0; results stay in 0..l-1.
			if (v >= l)
				v = 0;
			return v;
		}
	}
}
