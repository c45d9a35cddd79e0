/*
 * Stand-in for the SG-Lock dongle library Data\sglw32.dll (Windows) that SGLock, SGLockTest and SGLockJalnenia
 * call through DllImport. It stands for a machine with no dongle plugged in: every call answers
 * SGL_DGL_NOT_FOUND (1), so the mutual authentication, the lock search and every credit read or write fail
 * and the licence gates refuse. Built to libsglw32.so by the test build (gcc); TelveBex.exe.config beside it
 * maps the name "Data\sglw32.dll" to that file for Mono.
 */
#include <stdint.h>

#define SGL_DGL_NOT_FOUND 1u

uint32_t SglAuthentA(uint32_t *code, uint32_t *appRand, uint32_t *libRand) { return SGL_DGL_NOT_FOUND; }
uint32_t SglAuthentB(uint32_t *libRand) { return SGL_DGL_NOT_FOUND; }
uint32_t SglSearchLock(uint32_t productId) { return SGL_DGL_NOT_FOUND; }
uint32_t SglReadSerialNumber(uint32_t productId, uint32_t *serial) { return SGL_DGL_NOT_FOUND; }
uint32_t SglReadProductId(uint32_t *productId) { return SGL_DGL_NOT_FOUND; }
uint32_t SglWriteProductId(uint32_t oldId, uint32_t newId) { return SGL_DGL_NOT_FOUND; }
uint32_t SglReadConfig(uint32_t productId, uint32_t category, uint32_t *data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglReadData(uint32_t productId, uint32_t address, uint32_t count, uint32_t *data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglWriteData(uint32_t productId, uint32_t address, uint32_t count, uint32_t *data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglReadCounter(uint32_t productId, uint32_t cntNum, uint32_t *data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglWriteCounter(uint32_t productId, uint32_t cntNum, uint32_t data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglCryptLock(uint32_t productId, uint32_t keyNum, uint32_t mode, uint32_t blocks, uint32_t *data) { return SGL_DGL_NOT_FOUND; }
uint32_t SglWriteKey(uint32_t productId, uint32_t keyNum, uint32_t *key) { return SGL_DGL_NOT_FOUND; }
