using System;

using System.Collections.Generic;

using System.Linq;





namespace GalvoMex.Security

{
    /// <summary>
    /// Базовый класс с реализацией асинхронного шифрования/дешифрования строк/данных/файлов.

    /// </summary>

    public abstract class CryptoProviderBase : IDisposable
    {

        #region [Пол.Члены]

        /// <summary>
        /// Признак уже выполненного удаления объекта.

        /// </summary>

        private volatile bool _disposed = false;

        #endregion



        #region [Свойства]

        /// <summary>
        /// Дескриптор криптопоставщика.

        /// </summary>

        protected abstract System.Security.Cryptography.SymmetricAlgorithm CryptoTransform { get; }

        #endregion



        #region [Методы]

        /// <summary>
        /// Получить поток дешифрования.

        /// </summary>

        /// <param name="input">Входящий поток.</param>

        /// <returns>Поток дешифровки.</returns>

        /// <exception cref="System.ArgumentNullException"></exception>

        public System.Security.Cryptography.CryptoStream GetDecryptStream(System.IO.Stream input)

        {
            if (input == null)

                throw new System.ArgumentNullException("input");



            // On this framework, disposing the returned stream also closes input. The caller reads
            // plaintext from it.
            return new System.Security.Cryptography.CryptoStream(input,

                                                                 CryptoTransform.CreateDecryptor(),

                                                                 System.Security.Cryptography.CryptoStreamMode.Read);
        }



        /// <summary>
        /// Получить поток шифрования.

        /// </summary>

        /// <param name="input">Входящий поток.</param>

        /// <returns>Поток шифровки.</returns>

        /// <exception cref="System.ArgumentNullException"></exception>

        public System.Security.Cryptography.CryptoStream GetEncryptStream(System.IO.Stream input)

        {
            if (input == null)

                throw new System.ArgumentNullException("input");



            // The caller writes plaintext to it. FlushFinalBlock or disposal is required before
            // the ciphertext in input is complete, and disposal also closes input.
            return new System.Security.Cryptography.CryptoStream(input,

                                                                 CryptoTransform.CreateEncryptor(),

                                                                 System.Security.Cryptography.CryptoStreamMode.Write);
        }



        #region Шифрование/дешифрова ние данных.

        /// <summary>
        /// Шифрование данных.

        /// </summary>

        /// <param name="toEncrypt">Данные для шифрования.</param>

        /// <returns>Зашифрованные данные.</returns>

        public byte[] Encrypt(byte[] toEncrypt)

        {
            byte[] Result = null;

            using (System.IO.MemoryStream Outstr = new System.IO.MemoryStream())
            {
                using (System.Security.Cryptography.CryptoStream cs = GetEncryptStream(Outstr))
                {
                    using (System.IO.MemoryStream instr = new System.IO.MemoryStream(toEncrypt))
                    {
                        instr.CopyTo(cs);

                        // FlushFinalBlock must run before ToArray, or the last padded block never
                        // reaches Outstr. With PKCS7 padding and a 16-byte block, 20 input bytes
                        // become 32 output bytes and an empty array becomes 16.
                        cs.FlushFinalBlock();

                        // The array is taken here because disposing cs also closes Outstr.
                        Result = Outstr.ToArray();
                    };
                };
            };

            return Result;
        }



        /// <summary>
        /// Дешифрование данных.

        /// </summary>

        /// <param name="encrypted">Зашифрованные данные.</param>

        /// <returns>Расшифрованные данные.</returns>

        public byte[] Decrypt(byte[] encrypted)

        {
            byte[] Result = null;

            using (System.IO.MemoryStream instr = new System.IO.MemoryStream(encrypted))
            {
                using (System.Security.Cryptography.CryptoStream cs = GetDecryptStream(instr))
                {
                    using (System.IO.MemoryStream outstr = new System.IO.MemoryStream())
                    {
                        // In Read mode the final block is decrypted when CopyTo reaches the end of
                        // the input, so no explicit flush is needed. A wrong key or bad padding
                        // throws at this point.
                        cs.CopyTo(outstr);

                        Result = outstr.ToArray();
                    };
                };
            };

            return Result;
        }
        #endregion



        #region Шифрование/дешифрова ние файлов.

        /// <summary>
        /// Шифрование данных файла.

        /// </summary>

        /// <param name="sourceFile">Файл-источник, который надо зашифровать.</param>

        /// <param name="destinationFile">Файл с зашифрованными данными.</param>

        public void EncryptFile(string sourceFile, string destinationFile)

        {
            using (System.IO.FileStream inptf = System.IO.File.OpenRead(sourceFile))
            {
                // создаем выходной файл

                using (System.IO.FileStream output = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = GetEncryptStream(output))
                    {
                        inptf.CopyTo(csEncrypt);

                        // Writes the padded final block while the file stream is still open.
                        csEncrypt.FlushFinalBlock();
                    };
                };
            };
        }



        /// <summary>
        /// Дешифрование данных файла.

        /// </summary>

        /// <param name="sourceFile">Файл с зашифрованными данными.</param>

        /// <param name="destinationFile">Файл с расшифрованными данными.</param>

        public void DecryptFile(string sourceFile, string destinationFile)

        {
            using (System.IO.FileStream fread = System.IO.File.OpenRead(sourceFile))
            {
                using (System.IO.FileStream fwrite = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = GetDecryptStream(fread))
                    {
                        // If decryption throws here, whatever was already copied stays in the
                        // destination file.
                        csDecrypt.CopyTo(fwrite);
                    };
                };
            };
        }
        #endregion

        #endregion



        #region Реализация интерфейса: IDisposable

        /// <summary>
        /// Деструктор.

        /// </summary>

        ~CryptoProviderBase()
        {
            Dispose(false);
        }



        /// <summary>
        /// Удаление объекта.

        /// </summary>

        public void Dispose()

        {
            // Запретить выполнение финализации для определенного объекта. Это не позволит сборщику

            // мусора вызывать деструктор этого объекта

            GC.SuppressFinalize(this);

            // This runs after SuppressFinalize, so the finalizer never repeats it.
            Dispose(true);
        }





        /// <summary>
        /// Удаление объекта.

        /// </summary>

        protected virtual void Dispose(bool disposing)

        {
            // Был ли объект уже удален системой сборщика мусора

            if (!_disposed)

                lock (this)
                {
                    // The flag is checked again under the lock, so the cipher is released at most
                    // once even if Dispose and the finalizer race. The disposing flag is ignored,
                    // so both paths release it.
                    if (!_disposed && CryptoTransform != null)

                        CryptoTransform.TryDispose(false);

                    // This is set even when CryptoTransform is null, so later calls do nothing.
                    _disposed = true;
                };
        }
        #endregion
    };
	// CryptoProviderBase
}
// GalvoMex.Security
