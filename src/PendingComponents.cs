// Temporary: the start adds these components, whose own files are not in the build yet. Each
// class leaves this file when its issue brings its file in.
