namespace Common.Utility
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Utility for converting SVG path/command list from string to command elements.
	/// </summary>
	public static partial class SvgHelper
	{
		public enum PathType
		{
			MoveTo = 0,
			Line,
			Horizontal,
			Vertical,
			CurveTo,
			SmoothCurveTo,
			QuadraticBezierCurveTo,
			SmoothQuadraticBezierCurveTo,
			EllipticalArch,
			Closepath
		}

		public struct SvgPathElement
		{
			/// <summary>
			/// The type of the elements path.
			/// </summary>
			public PathType Type;

			/// <summary>
			/// A flag whether the element is relative.
			/// </summary>
			public bool IsRelative;

			public float X;
			public float Y;
			public float X1;
			public float Y1;
			public float X2;
			public float Y2;
			public float RX;
			public float RY;
			public float XAxisRotation;
			public bool LargeArchFlag;
			public string SweepFlag;
		}

		//for reference see the SVG pathData definition: http://www.w3.org/TR/SVG/paths.html#PathData
		public static IEnumerable<SvgPathElement> ToSvgPathElements(string data)
		{
			// The lookahead split keeps each command letter at the start of its own chunk;
			// uppercase and lowercase command letters both start a new chunk.
			string pattern = @"(?=[LMZHVCSQTAlmzhvcsqta])";
			string[] elements = Regex.Split(data, pattern);
			// The empty chunk produced before a leading command letter is discarded.
			var realElements = elements.Where(e => !string.IsNullOrEmpty(e));
			var retEl = new List<SvgPathElement>();
			foreach(var element in realElements)
			{
				var convertedEl = element.ToSvgCommand();
				SvgPathElement svgEl = new SvgPathElement();
				// Relative state follows the case of the command letter, and the switch below
				// works on the uppercase letter.
				svgEl.IsRelative = char.IsLower(convertedEl.OpCode);
				char opCode = char.ToUpper(convertedEl.OpCode);
				switch(opCode)
				{
					//Move To
					case 'M':
						svgEl.Type = PathType.MoveTo;
						svgEl.X = convertedEl.Arguments[0];
						svgEl.Y = convertedEl.Arguments[1];
						if(convertedEl.Arguments.Count > 2)
						{
							//if more point are specified for a MoveTo operation it's handled like LineTo ones
							for(int i = 2; i < convertedEl.Arguments.Count; i = i + 2)
							{
								// The element built so far is added before starting the next one;
								// the last one is added after the switch.
								retEl.Add(svgEl);
								svgEl = new SvgPathElement();
								svgEl.Type = PathType.Line;
								svgEl.X = convertedEl.Arguments[i];
								svgEl.Y = convertedEl.Arguments[i + 1];
								svgEl.IsRelative = char.IsLower(convertedEl.OpCode);
							}
						}
						break;
					//Line To
					case 'L':
						svgEl.Type = PathType.Line;
						svgEl.X = convertedEl.Arguments[0];
						svgEl.Y = convertedEl.Arguments[1];
						break;
					//Horizontal Line To
					case 'H':
						svgEl.Type = PathType.Horizontal;
						svgEl.X = convertedEl.Arguments[0];
						break;
					//Vertical Line To
					case 'V':
						svgEl.Type = PathType.Vertical;
						svgEl.Y = convertedEl.Arguments[0];
						break;
					//Curve To
					case 'C':
						svgEl.Type = PathType.CurveTo;
						svgEl.X1 = convertedEl.Arguments[0];
						svgEl.Y1 = convertedEl.Arguments[1];
						svgEl.X2 = convertedEl.Arguments[2];
						svgEl.Y2 = convertedEl.Arguments[3];
						svgEl.X = convertedEl.Arguments[4];
						svgEl.Y = convertedEl.Arguments[5];
						break;
					//Smooth Curve To
					case 'S':
						svgEl.Type = PathType.SmoothCurveTo;
						svgEl.X2 = convertedEl.Arguments[0];
						svgEl.Y2 = convertedEl.Arguments[1];
						svgEl.X = convertedEl.Arguments[2];
						svgEl.Y = convertedEl.Arguments[3];
						break;
					//Quadratic Bezier Curve To
					case 'Q':
						svgEl.Type = PathType.QuadraticBezierCurveTo;
						svgEl.X1 = convertedEl.Arguments[0];
						svgEl.Y1 = convertedEl.Arguments[1];
						svgEl.X = convertedEl.Arguments[2];
						svgEl.Y = convertedEl.Arguments[3];
						break;
					//Smooth Quadratic Bezier Curve To
					case 'T':
						svgEl.Type = PathType.SmoothQuadraticBezierCurveTo;
						svgEl.X = convertedEl.Arguments[0];
						svgEl.Y = convertedEl.Arguments[1];
						break;
					//Elliptical Arc
					case 'A':
						svgEl.Type = PathType.EllipticalArch;
						svgEl.RX = convertedEl.Arguments[0];
						svgEl.RY = convertedEl.Arguments[1];
						svgEl.XAxisRotation = convertedEl.Arguments[2];
						// Any positive value sets the large-arc flag.
						svgEl.LargeArchFlag = convertedEl.Arguments[3] > 0 ? true : false;
						// The sweep flag is kept as the text form of its float value.
						svgEl.SweepFlag = convertedEl.Arguments[4].ToString();
						svgEl.X = convertedEl.Arguments[5];
						svgEl.Y = convertedEl.Arguments[6];
						break;
					//Closepath
					case 'Z':
						svgEl.Type = PathType.Closepath;
						break;
				}
				// A letter not handled by the switch still yields an element with the default type
				// MoveTo.
				retEl.Add(svgEl);
			}
			return retEl;
		}

        private class SvgCommand
	    {
	        #region Constructors

	        public SvgCommand(char opCode, params float[] arguments)
	        {
				this.OpCode = opCode;
				// The params form copies the arguments into a new list; the IList overload keeps
				// the caller's list as is.
				this.Arguments = arguments.ToList<float>();
	        }

	        public SvgCommand(char opCode, IList<float> arguments)
	        {
				this.OpCode = opCode;
				this.Arguments = arguments;				
	        }

	        #endregion Constructors

	        #region Properties

			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			private char _opCode;

			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			private IList<float> _arguments;

			public char OpCode
			{
				get
				{
					return this._opCode;
				}

				private set
				{
					this._opCode = value;
				}
			}

			public IList<float> Arguments
			{
				get
				{
					return this._arguments;
				}

				private set
				{
					this._arguments = value;
				}
			}

	        #endregion Properties
	    }
	}
}
