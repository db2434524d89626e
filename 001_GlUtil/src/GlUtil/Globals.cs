/*
 * Turns the pending OpenGL error into a readable console message. Callers invoke CheckError right
 * after a GL call and pass their class, method and call names, so the message points at the failed
 * call. It only logs and returns; it never throws.
 */
using System;
using System.Threading;

namespace GlUtil
{

	internal class Globals
	{
		internal static Mutex mutex = new Mutex();


		// Error values    
		public static int GL_NO_ERROR = 0;
		/// <summary>
		/// These are the codes GL.GetError returns, compared as int after the cast in CheckError.
		/// </summary>
		public static int GL_INVALID_ENUM = 1280;
		public static int GL_INVALID_VALUE = 1281;
		public static int GL_INVALID_OPERATION = 1282;
		public static int GL_STACK_OVERFLOW = 1283;
		public static int GL_STACK_UNDERFLOW = 1284;
		public static int GL_OUT_OF_MEMORY = 1285;
		public static int GL_INVALID_FRAMEBUFFER_OPERATION = 1286;
		public static int GL_CONTEXT_LOST = 1287;
		public static int GL_TABLE_TOO_LARGE = 32817;
		
		
		/// <summary>
		/// Both extension names share the value 0x812F, so either one yields the same clamp mode.
		/// </summary>
		public static int GL_CLAMP_TO_EDGE_EXT = 0x812F;
		public static int GL_CLAMP_TO_EDGE_SGIS = 0x812F;

		/// <summary>
		/// GL.GetError returns one recorded error and clears it, so a call reports only the first
		/// pending error. Any others stay queued for the next check.
		/// </summary>
		internal static void CheckError(
			string className,
			string methodName, string callName
		)
		{
			int error = (int)OpenTK.Graphics.OpenGL.GL.GetError();
			if (error == GL_NO_ERROR)
				return;

			// A code not matched below keeps these defaults and is still printed.
			string errName = "Unknown error";
			string errDesc = "No description";

			
			if (error == GL_INVALID_ENUM) {
				errName = "GL_INVALID_ENUM";
				errDesc = "An unacceptable value has been specified for an enumerated argument.";
			} else if (error == GL_INVALID_VALUE) {
				errName = "GL_INVALID_VALUE";
				errDesc = "A numeric argument is out of range.";
			} else if (error == GL_INVALID_OPERATION) {
				errName = "GL_INVALID_OPERATION";
				errDesc = "The specified operation is not allowed in the current state.";
			} else if (error == GL_STACK_OVERFLOW) {
				errName = "GL_STACK_OVERFLOW";
				errDesc = "This command would cause a stack overflow.";
			} else if (error == GL_STACK_UNDERFLOW) {
				errName = "GL_STACK_UNDERFLOW";
				errDesc = "This command would cause a stack underflow.";
			} else if (error == GL_OUT_OF_MEMORY) {
				errName = "GL_OUT_OF_MEMORY";
				errDesc = "There is not enough memory left to execute the command.";
			} else if (error == GL_INVALID_FRAMEBUFFER_OPERATION) {
				errName = "GL_INVALID_FRAMEBUFFER_OPERATION";
				errDesc = "The object bound to FRAMEBUFFER_BINDING is not 'framebuffer complete'.";
			} else if (error == GL_CONTEXT_LOST) {
				errName = "GL_CONTEXT_LOST";
				errDesc = "The context has been lost, due to a graphics card reset.";
			} else if (error == GL_TABLE_TOO_LARGE) {
				errName = "GL_TABLE_TOO_LARGE";
				errDesc = "The exceeds the size limit. This is part of the (Architecture Review Board) ARB_imaging extension.";
			}

			Console.WriteLine(
			    "An internal OpenGL call failed in class '" + className +
				"' method '" + methodName +
				"' call '" + callName + "'. Error '" + errName +
				"' description: " + errDesc
			);
		}



	}

}
