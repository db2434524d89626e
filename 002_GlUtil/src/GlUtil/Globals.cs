/*
 * Holds OpenGL error code values and a check that reads and logs one pending GL error, plus a
 * process-wide object that GlContext locks on. CheckError maps a code to a name and description
 * and writes one console line naming the class, method and call; it never throws, so execution
 * carries on after a GL failure.
 */
using System;
using System.Threading;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Runtime.InteropServices;
using GlUtil.Private;

namespace GlUtil
{
	class Globals
	{
		public static int GL_NO_ERROR = 0;
		public static int GL_INVALID_ENUM = 0x0500;
		public static int GL_INVALID_VALUE = 0x0501;
		public static int GL_INVALID_OPERATION = 0x0502;
		public static int GL_STACK_OVERFLOW = 0x0503;
		public static int GL_STACK_UNDERFLOW = 0x0504;
		public static int GL_OUT_OF_MEMORY = 0x0505;
		public static int GL_INVALID_FRAMEBUFFER_OPERATION = 0x0506;
				    
		public static int GL_CONTEXT_LOST = 0x0507;
		public static int GL_TABLE_TOO_LARGE = 0x8031;
		
		
		/// <summary>
		/// Both names have the same value, so the same wrap mode is chosen whichever extension is
		/// reported.
		/// </summary>
		public static int GL_CLAMP_TO_EDGE_EXT = 0x812F;
		public static int GL_CLAMP_TO_EDGE_SGIS = 0x812F;

		/// <summary>
		/// GL.GetError returns one error flag at a time, so only one error is reported per call and
		/// any others wait for the next read. A code not matched below keeps "Unknown error" and
		/// "No description".
		/// </summary>
		internal static void CheckError(string className, string methodName, string callName)
		{
			int error = (int) GL.GetError();
			if (error == GL_NO_ERROR) {return; }
				
			string errName = "Unknown error";
			string errDesc = "No description";
			
			if (error == GL_INVALID_ENUM)
			{
				errName = "GL_INVALID_ENUM";
				errDesc = "An unacceptable value has been specified for an enumerated argument.";
			}
			else if (error == GL_INVALID_VALUE)
			{
				errName = "GL_INVALID_VALUE";
				errDesc = "A numeric argument is out of range.";
			}
			else if (error == GL_INVALID_OPERATION)
			{
				errName = "GL_INVALID_OPERATION";
				errDesc = "The specified operation is not allowed in the current state.";
			}
			else if (error == GL_STACK_OVERFLOW)
			{
				errName = "GL_STACK_OVERFLOW";
				errDesc = "This command would cause a stack overflow.";
			}
			else if (error == GL_STACK_UNDERFLOW)
			{
				errName = "GL_STACK_UNDERFLOW";
				errDesc = "This command would cause a stack underflow.";
			}
			else if (error == GL_OUT_OF_MEMORY)
			{
				errName = "GL_OUT_OF_MEMORY";
				errDesc = "There is not enough memory left to execute the command.";
			}
			else if (error == GL_INVALID_FRAMEBUFFER_OPERATION)
			{
				errName = "GL_INVALID_FRAMEBUFFER_OPERATION";
				errDesc = "The object bound to FRAMEBUFFER_BINDING is not 'framebuffer complete'.";
			}
			else if (error == GL_CONTEXT_LOST)
			{
				errName = "GL_CONTEXT_LOST";
				errDesc = "The context has been lost, due to a graphics card reset.";
			}
			else if (error == GL_TABLE_TOO_LARGE)
			{
				errName = "GL_TABLE_TOO_LARGE";
				errDesc = "The exceeds the size limit. This is part of the (Architecture Review Board) ARB_imaging extension.";
			}
			
			
			Console.WriteLine ("An internal OpenGL call failed in class '" + className + "' method '" + methodName + "' call '" + callName + "'. Error '" + errName + "' description: " + errDesc + "");
		}

		/// <summary>
		/// Used as a lock target in GlContext, so the lock statement uses this object's monitor
		/// rather than the Mutex wait handle.
		/// </summary>
		internal static Mutex mutex = new Mutex();
	}
}
