/*
 * Checks page and user-type access by ANDing bit masks, hashes passwords through
 * FormsAuthentication, builds random passwords from a fixed alphabet, and reports the executing
 * assembly's version. CheckPermission parses a "pageId,bits" string against a "|"-separated list
 * of "id,bits" grants and sends each matching pair to the private bitwise test, while
 * CheckTypeUser passes two numbers straight to that test. The static members need no instance.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;

namespace GarvoLin.DAL
{
	public class SecurityHelper: IDisposable
	{
		#region "Constructors"

		public SecurityHelper()
		{
			
		}

		#endregion

		/// <summary>
		/// Method to create check permissions of a user to see if has access to page
		/// </summary>
		private bool CalculateBitwise(int pX, int pY)
		{
			// Checking for bits to see if has access
			var resultCalculation = pX & pY;
			// If bits are 0 then doesn't have access to page requested
			if (resultCalculation == 0)
				return false;
			// If bits are 1 then has access to page requested
			return true;
		}

		/// <summary>
		/// Method that creates a password hash using MD5
		///</summary>
		public static string CreatePasswordHash(string pPwd)
		{
			// generate the MD5 hash of the password
			var strHashedPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(pPwd, "MD5");

			return strHashedPassword;
		}

		/// <summary>
		/// Method that checks if a user has or not access to page
		/// </summary>
		///<returns> True or False</returns>
		public bool CheckPermission(string pPage, string pPermission)
		{
			// page ID and bits
			string[] arrPage = pPage.Split(',');

			// array containing multiple ID + bits by section/module
			string[] arrPermission = pPermission.Split('|');

			// Only grants whose id equals the page id are tested, and access is given if any of
			// them shares a set bit with the page's bits. For example, page "7,4" with grants
			// "3,1|7,6" matches "7,6", and 6 & 4 = 4 is nonzero, so the result is true.
			// Non-numeric bits make Convert.ToInt32 throw.
			return (arrPermission.Select(t => t.Split(',')).Where(aux => aux[0] == arrPage[0]).Any(aux => CalculateBitwise(Convert.ToInt32(aux[1]), Convert.ToInt32(arrPage[1]))));
		}

		/// <summary>
		/// Method that checks if a user type has or not access to page
		/// </summary>
		///<returns> True or False</returns>
		public bool CheckTypeUser(string pTypeUser, string pTypes)
		{
			// assign access to module
			return CalculateBitwise(Convert.ToInt32(pTypes), Convert.ToInt32(pTypeUser));
		}

		/// <summary>
		/// Method that retrieves the current version of an assembly.
		/// </summary>
		public String GetAssemblyVersion()
		{
			var v = System.Reflection.Assembly.GetExecutingAssembly();
			// Version.ToString gives the four-part major.minor.build.revision form.
			return v.GetName().Version.ToString();
		}

		/// <summary>
		/// Method that checks if a sytem is active.
		/// </summary>
		public bool GetSiteStatus(int pIDSytem)
		{
			return false;
		}

		/// <summary>
		/// Method that cretes random password
		/// </summary>
		///<returns> Random string</returns>
		public static string CreateRandomPassword(int passwordLength)
		{
			const string allowedChars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789!@$?";
			// A length of zero returns an empty string, and a negative length throws when the
			// arrays are allocated.
			char[] chars = new char[passwordLength];
			byte[] randomBytes = new byte[passwordLength];

			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(randomBytes);
			}

			for (int i = 0; i < passwordLength; i++)
			{
				// The alphabet has 64 characters, so byte 200 maps to index 8, which is 'i'.
				chars[i] = allowedChars[randomBytes[i] % allowedChars.Length];
			}

			return new string(chars);
		}

		#region Dispose

		bool disposed = false;

		//Implement IDisposable.
		public void Dispose()
		{
			Dispose(true);
			// The finalizer is skipped because cleanup has already run.
			GC.SuppressFinalize(this);
		}

		// Implementation of Dispose pattern. 
		private void Dispose(bool pDisposing)
		{
			// This guard makes repeated Dispose calls do nothing.
			if (disposed)
				return;

			disposed = true;
		}

		~SecurityHelper()
		{
			Dispose(false);
		}

		#endregion
	}
}
