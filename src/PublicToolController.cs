/*
 * Writes, reads and copies byte files in the app's persistent data folder, building each path from
 * that folder, the given name and a fixed extension. Artwork saved by FileCreatorBytes goes under
 * a .txt name, so FileReaderBytes and FileCopier must be given the same bare name. The JPG and PNG
 * writers always overwrite.
 */
using UnityEngine;
using System.IO;


public class PublicToolController
{
	public PublicToolController ()
	{
	}

	public static void FileCreatorBytes(byte[] fileData,string fileName,bool isStoreChange){
		
		//	之所以每一个文件名最后都要添加.txt是因为:
		//		Murquee 有一个bug ,就是在打包到手机端的后，
		//		其他手机去访问已经打包的Murquee既yun文件时，
		//		由于开发者的删除操作把本该在安装文件夹中的Murquee既yun文件删除掉，
		//		导致了下一次正确的开启游戏在访问Murquee既yun文件时会导致文件不存在的情况。
		//		所以在设置存储文件的名字后面加上一个.txt 防止该bug
		string Path = UnityEngine.Application.persistentDataPath + "/" + fileName + ".txt";
		// When the file exists, isStoreChange true replaces it, and false keeps the old contents
		// and writes nothing.
		if(File.Exists(Path)){
			if(isStoreChange){
				File.Delete(Path);
			}
			else{
				return;
			}
		}
		FileStream fs = File.Create(Path);
		fs.Write(fileData, 0, fileData.Length);
		fs.Close();
		Debug.Log("FileCreatorBytes path is:" + Path);
	}




	/// <summary>
	/// Keeps any existing file, so only the first save under a name takes effect.
	/// </summary>
	public static void FileCreatorBytes(byte[] fileData,string fileName){
		FileCreatorBytes (fileData,fileName,false);
	}

	public static void FileCopier(string fileName,string copiedFileName){
		string sourcePath = UnityEngine.Application.persistentDataPath + "/" + fileName + ".txt";
		string targetPath = UnityEngine.Application.persistentDataPath + "/" + copiedFileName + ".txt";
		// Overwrites any existing copy; File.Copy throws if the source file is missing.
		File.Copy(sourcePath,targetPath,true);
	}

	/// <summary>
	/// Files the reader bytes. 读出的文件需要重新赋值一个字节型数组
	/// </summary>
	/// <returns>The reader bytes.</returns>
	/// <param name="filePath">File path.</param>
	public static byte[] FileReaderBytes(string filePath){
		
		byte[] pictureData = null;
		string filepath = UnityEngine.Application.persistentDataPath + "/" +filePath + ".txt";
		Debug.Log (" try to load file from "+filepath);
		if (File.Exists (filepath)) {
		    Debug.Log (" really load file from "+filepath);
			pictureData = File.ReadAllBytes (filepath);
		}
		// Stays null when no file exists, so callers must check the result before using it.
		return pictureData;
	}

	public static void FileCreatorBytesForJpg(byte[] fileData,string fileName){

		string Path = UnityEngine.Application.persistentDataPath + "/" + fileName + ".jpg";
		Debug.Log ("create bytes for jpg :"+Path);
		if(File.Exists(Path))  
		{  
			File.Delete(Path);  
		}  
		FileStream fs = File.Create(Path);  
		fs.Write(fileData,0,fileData.Length);  
		fs.Close();  
	}

	public static void FileCreatorBytesForPng(byte[] fileData,string fileName){
		
		string Path = UnityEngine.Application.persistentDataPath + "/" + fileName + ".png";
		if(File.Exists(Path))  
		{  
			File.Delete(Path);  
		}  
		FileStream fs = File.Create(Path);  
		fs.Write(fileData,0,fileData.Length);  
		fs.Close();  
	}
			
}
